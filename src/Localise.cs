/*
 * Maps English interface text to Italian or Spanish and supplies per-language layout numbers, all
 * keyed by the shared currentLanguage setting. Translate scans a fixed table of three-string
 * entries for a case-insensitive match on the English string and returns the string for the
 * current language. Three small getters index per-language arrays with the same enum value. Every
 * lookup reads currentLanguage at call time, so setting it once changes all later text and sizes,
 * and nothing is cached.
 */
using System;

public static class Localise
{	
	/// <summary>
	/// The integer values double as indexes into textCharacterSize, instructionLineWrapLength,
	/// helpLineWrapLength and each Phrase's languages, so they must stay 0, 1, 2 in the same order
	/// that each Phrase lists its strings.
	/// </summary>
	public enum Language
	{
		English=0,
		Italian=1,
		Spanish=2
	}
	
	/// <summary>
	/// Public and static, so any code can switch language for the whole program; it is read on
	/// every call rather than copied, and it starts as English.
	/// </summary>
	public static Language currentLanguage = Language.English;
	
	/// <summary>
	/// Built from numeric character codes and joined to the money phrases below; a caller must
	/// build its key from the same character for Translate to find those entries.
	/// </summary>
	static char pound = Convert.ToChar(163);
	static char euro = Convert.ToChar(8364);
	
	/// <summary>
	/// Holds one entry per Language value and is read by GetTextCharacterSize: English gets 10,
	/// Italian and Spanish get 8.
	/// </summary>
	static int[] textCharacterSize = 
	{
		10,
		8,
		8
	};
	
	/// <summary>
	/// Read by GetInstructionLineWrapLength; with Spanish selected (index 2) the value returned is
	/// 70.
	/// </summary>
	static int[] instructionLineWrapLength = 
	{
		60,
		78,
		70
	};
	
	/// <summary>
	/// Read by GetHelpLineWrapLength: English 64, Italian 84, Spanish 80, so Italian help text
	/// wraps latest.
	/// </summary>
	static int[] helpLineWrapLength = 
	{
		64,
		84,
		80
	};	
	
	/// <summary>
	/// Each entry is written as English, Italian, Spanish in that order, and the English string is
	/// the only lookup key. Several entries repeat one string in more than one column, which is
	/// harmless because only the English column is matched.
	/// </summary>
	static Phrase[] phraseLookUp = 
	{		
		new Phrase(
			"Balance",
			"Balance",		
			"EQUILIBRIO"
		),
		
		new Phrase(
			"Cylinder",
			"Cilindro",		
			"CILINDRO"
		),
		
		new Phrase(
			"Descent",
			"Discesa",		
			"DESCENSO"
		),		
		
		new Phrase(
			"Drop Zone",
			"Zona di lancio",		
			"GRAVEDAD"
		),
		
		new Phrase(
			"Focus",
			"Focus",		
			"FOCO"
		),
		
		new Phrase(
			"Multisphere",
			"Multisfere",		
			"MULTIESFERA"
		),
		
		new Phrase(
			"Perimeter",
			"Perimetro",		
			"PERÍMETRO"
		),
		
		new Phrase(
			"Precision",
			"Biglia",		
			"PRECISIÓN"
		),	

		new Phrase(
			"Pulse",
			"Pulse",		
			"ROJO CRECIENTE"
		),
		
		new Phrase(
			"Quantity",
			"Quantity",		
			"CANTIDAD"
		),
		
		new Phrase(
			"Reaction",
			"Reazione",		
			"REACCIÓN"
		),
		
		new Phrase(
			"Revolution",
			"Revolution",		
			"GIRO"
		),
		
		new Phrase(
			"Shatter",
			"Crash",		
			"ROMBO"
		),
		
		new Phrase(
			"Stabilise",
			"Stabilise",		
			"ESTABILIDAD"
		),
		
		new Phrase(
			"Stop Zone",
			"Stop Zone",		
			"ZONA LÍMITE"
		),
		
		new Phrase(
			"Time Freeze",
			"Timer",		
			"CRONÓMETRO"
		),	

		new Phrase(
			"Exact",
			"Exact",		
			"EXACTO"
		),
		
		new Phrase(
			"Pathfinder",
			"Percorso",		
			"SENDA"
		),
		
		new Phrase(
			"Totalise",
			"Totalise",		
			"CONTADOR"
		),
		
		new Phrase(
			"Tower",
			"Piramide",		
			"PIRÁMIDE"
		),
		
		new Phrase(
			"Invert",
			"Invert",		
			"INVERTIR"
		),
		
		new Phrase(
			"Composure",
			"Cerchio",		
			"CIRCUNFERENCIA"
		),
		
		new Phrase(
			"Calculate",
			"Calculate",		
			"CÁLCULO"
		),
		
		new Phrase(
			"Navigate",
			"Navigate",		
			"SLALOM"
		),	

		new Phrase(
			"Succession",
			"Sequenza",		
			"SUCESIÓN"
		),
		
		new Phrase(
			"Axis",
			"Axis",		
			"EJES"
		),
		
		new Phrase(
			"Eliminate",
			"Eliminate",		
			"ELIMINATE"
		),
		
		new Phrase(
			"Symmetry",
			"Symmetry",		
			"Symmetry"
		),
		
		new Phrase(
			"Chase", // Level name
			"Chase",		
			"Chase"
		),


		new Phrase(
			"Play",
			"Play",		
			"Jugar"
		),
		
		new Phrase(
			"Settings",
			"Opzioni",		
			"Configuración"
		),
		
		new Phrase(
			"Buy Cube Game Packs >>>",
			"Acquista altri giochi >>>",		
			"Conseguir más juegos >>>"
		),
		
		new Phrase(
			"Back",
			"Back",		
			"Volver"
		),
		
		new Phrase(
			"Updating statistics",
			"Aggiorna le statistiche",		
			"Actualizando estadísticas"
		),
		
		new Phrase(
			"Update complete",
			"Aggiornamento completo",		
			"Actualización completa"
		),
		
		new Phrase(
			"Practice",
			"Allenamento",		
			"Práctica"
		),
		
		new Phrase(
			"Challenge",
			"Sfida",		
			"Desafío"
		),

		new Phrase(
			"Choose your profile",
			"Scegli il tuo profilo",		
			"Elíge tu perfil"
		),		
		
		new Phrase(
			"Tap here for an explanation",
			"Tocca qui per le istruzioni",		
			"Pulsa para ampliar información"
		),
		
		new Phrase(
			"Practice Mode Explained",
			"Istruzioni",		
			"Explicación del Modo Práctica"
		),

		new Phrase(
			"The Cube Explained",
			"Istruzioni",		
			"Explicación de El Cubo"
		),

		new Phrase(
			"Tips on how to play",
			"Come si gioca",		
			"Pistas para jugar"
		),
		
		new Phrase(
			"Continue",
			"Continua",		
			"Continuar"
		),
		
		new Phrase(
			"Simplify",
			"Semplifica",		
			"Prueba facil"
		),
		
		new Phrase(
			"Simplified",
			"Semplificato",		
			"Simplificado"
		),

		new Phrase(
			"Enter",
			"Entra",		
			"Entrar"
		),

		new Phrase(
			"Trial run",
			"Prova",		
			"Entrenamiento"
		),

		new Phrase(
			"Take the money",
			"Ritira il premio",		
			"Coger el dinero"
		),				
		
		new Phrase(
			"Main Menu",
			"Menu",		
			"Menú principal"
		),
		
		new Phrase(
			"Lives",
			"Vite",		
			"Vidas"
		),	

		new Phrase(
			"Fail",
			"Hai Perso",		
			"Fallo"
		),
		
		new Phrase(
			"Try Again",
			"Prova ancora",		
			"Intentar de nuevo"
		),
		
		new Phrase(
			"Win",
			"Hai Vinto",		
			"Superado"
		),
		
		new Phrase(
			"Next Game",
			"Gioco successivo",		
			"Siguiente juego"
		),
			
		new Phrase(
			"Practice Menu",
			"Menu - Pratica",		
			"Menú Práctica"
		),
		
		new Phrase(
			"Sound: On",
			"Audio: On",		
			"Sonido: Encendido"
		),
		
		new Phrase(
			"Sound: Off",
			"Audio: Off",		
			"Sonido: Apagado"
		),
		
		new Phrase(
			"Sound",
			"Audio",		
			"Sonido"
		),
		
		new Phrase(
			"Off",
			"Off",		
			"Apagado"
		),
		
		new Phrase(
			"On",
			"On",		
			"Encendido"
		),
		
		new Phrase(
			"Calibrate",
			"Calibra",		
			"Calibrar"
		),		
		
		new Phrase(
			"Done",
			"Fatto",		
			"Terminado"
		),
		
		new Phrase(
			"Lay device flat and hit Calibrate",
			"Attiva il tuo device e calibralo",		
			"Colocar el dispositivo en horizontal y calibrar"
		),
		
		new Phrase(
			"Reset Profile  [Press twice to confirm]",
			"Resetta il profilo",		
			"Reiniciar Perfil [Pulsar dos veces para confirmar]"
		),
		
		new Phrase(
			"Profile",
			"Profilo",		
			"Perfil"
		),

		new Phrase(
			"Profile One",
			"Profilo Uno",		
			"Perfil Uno"
		),
		
		new Phrase(
			"Profile Two",
			"Profilo Due",		
			"Perfil Dos"
		),
		
		new Phrase(
			"Profile Three",
			"Profilo Tre",		
			"Perfil Tres"
		),
		
		new Phrase(
			"Profile Four",
			"Profilo Quattro",		
			"Perfil Cuatro"
		),
		
		new Phrase(
			"One",
			"Uno",		
			"Uno"
		),
		
		new Phrase(
			"Two",
			"Due",		
			"Dos"
		),
		
		new Phrase(
			"Three",
			"Tre",		
			"Tres"
		),
		
		new Phrase(
			"Four",
			"Quattro",		
			"Cuatro"
		),
		
		new Phrase(
			"Clear",
			"Sicuro",		
			"Borrar"
		),
		
		new Phrase(
			"Cleared",
			"Azzerato",		
			"Borrado"
		),		
		
		new Phrase(
			"Terms & Conditions",
			"Termini & Condizioni",		
			"Términos y Condiciones"
		),
		
		new Phrase(
			"Credits",
			"Credits",		
			"Créditos"
		),
		
		new Phrase(
			"n/a",
			"n/d",		
			"no disponible"
		),
		
		new Phrase(
			"Using cached data",
			"Connettivit? assente; cercare nel database locale?",		
			"Utilizando datos en cach?"
		),
		
		new Phrase(
			"Error",
			"Errore",		
			"Error"
		),
		
		new Phrase(
			pound + "1000",
			"1.000" + euro,		
			"1.000" + euro
		),
		
		new Phrase(
			pound + "2000",
			"2.000" + euro,		
			"2.000" + euro
		),
		
		new Phrase(
			pound + "10,000",
			"5.000" + euro,		
			"3.000" + euro
		),
		
		new Phrase(
			pound + "20,000",
			"10.000" + euro,		
			"5.000" + euro
		),
		
		new Phrase(
			pound + "50,000",
			"20.000" + euro,		
			"10.000" + euro
		),
		
		new Phrase(
			pound + "100,000",
			"50.000" + euro,		
			"50.000" + euro
		),
		
		new Phrase(
			pound + "250,000",
			"100.000" + euro,		
			"150.000" + euro
		),
		

		new Phrase(
			"Requesting profile IDs from server",
			"Richiesta dell’id del profilo al server",		
			"Solicitud de Identificación de Perfil desde el servidor"
		),
		
		new Phrase(
			"Waiting for server",
			"In attesa",		
			"Conectando con el servidor"
		),
		
		new Phrase(
			"Update delayed",
			"Ritardo nell'aggiornamento",		
			"Actualización retrasada"
		),
		new Phrase(
			"Close",
			"Chiudi",		
			"Cerrar"
		),
		
		new Phrase(
			"Restore previous purchases",
			"Ripristina gli acquisti precedenti",		
			"Actualizar compras anteriores"
		),

		new Phrase(
			"Sorry, a network connection is required to view and purchase content.",
			"Spiacenti, per visualizzare e acquistare i contenuti è necessario connettersi alla rete",		
			"Lo sentimos, es necesaria una conexión de red para ver y comprar contenido."
		),	

		new Phrase(
			"All of your previous purchases have been restored.",
			"Sono stati ripristinati tutti i tuoi acquisti precedenti",		
			"Todas la compras anteriores han sido actualizadas"
		),
		
		new Phrase(
			"http://www.the-cube.tv/images/TheCubeAvatar.png",
			"http://www.show-media.example/images/it/TheCubeAvatar.png",	
			"http://www.show-media.example/images/es/TheCubeAvatar.png"
		),
		
		new Phrase(
			"http://www.the-cube.tv/images/gb/money/",
			"http://www.show-media.example/images/it/money/",	
			"http://www.show-media.example/images/es/money/"
		),
		
		new Phrase(
			"com.ixvizo.thecube.gamepack1",
			"THECUBE_PACK_1",	
			"es.mironex.elcubo.gamepack1"
		),
		
		new Phrase(
			"com.ixvizo.thecube.gamepack2b",
			"THECUBE_PACK_2",	
			"es.mironex.elcubo.gamepack2"
		),
		
		new Phrase(
			"com.ixvizo.thecube.gamepack3",
			"THECUBE_PACK_3",	
			"es.mironex.elcubo.gamepack3"
		),
		
		new Phrase(
			"com.ixvizo.thecube.gamepack4",
			"THECUBE_PACK_4",	
			"es.mironex.elcubo.gamepack4"
		),
		
		new Phrase(
			"ATTENTION, THE RANKING OF CASH PRIZES\nSHOWN BELOW IS ENTIRELY FICTIONAL",
			"",	
			"Atención, el ranking de premios en metálico que\nse muestra a continuación es totalmente ficticio."
		)
	};
	
	/// <summary>
	/// Translate the specified englishPhrase.
	/// </summary>
	/// <param name='englishPhrase'>
	/// english phrase.
	/// </param>
	public static string Translate(string englishPhrase)
	{
		// This is a linear scan in array order, and the first entry whose English text matches
		// wins, so a second entry with the same English key would never be reached.
		foreach(Phrase phrase in phraseLookUp)
		{
			string english = phrase.languages[0];
			// Both sides are lowered before comparing, so "settings", "SETTINGS" and "Settings"
			// all hit the same entry. A null argument throws here on the first comparison because
			// the table is never empty.
			if(english.ToLower() == englishPhrase.ToLower())
			{
			    // Every match but a web address, whose path keeps its case, comes back in upper
			    // case, product ids included, and an entry whose text is empty gives an empty string.
			    string translation = phrase.languages[(int)currentLanguage];
			    // For example, with currentLanguage set to Italian, Translate("settings") reaches
			    // the entry whose English text is Settings, takes index 1 and returns OPZIONI.
			    // With English selected, the same call returns SETTINGS.
			    return english.StartsWith("http://") ? translation : translation.ToUpper();
			}
		}
		
		// An unmatched phrase comes back exactly as passed and is not upper-cased, so untranslated
		// text keeps the caller's own case.
		return englishPhrase;
	}
		
	/// <summary>
	/// Like the two getters below, this indexes an array by the enum's integer value, so a Language
	/// value added without a matching array entry throws IndexOutOfRangeException here.
	/// </summary>
	public static int GetInstructionLineWrapLength()
	{
		return instructionLineWrapLength[(int)currentLanguage];
	}
	
	/// <summary>
	/// The value comes from helpLineWrapLength, which is kept apart from the instruction lengths
	/// because the two differ for every language, such as 60 against 64 in English.
	/// </summary>
	public static int GetHelpLineWrapLength()
	{
		return helpLineWrapLength[(int)currentLanguage];
	}
	
	/// <summary>
	/// GetTextCharacterSize returns the smaller size of 8 whenever currentLanguage is not English.
	/// </summary>
	public static int GetTextCharacterSize()
	{
		return textCharacterSize[(int)currentLanguage];
	}
}
