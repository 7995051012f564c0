/*
 * Turns one game result into a comma-separated line and reads it back. ToString writes ten fields
 * in a fixed order and ends the line with a newline. FromString splits on commas and reads the
 * fields back by index in that same order.
 */
using System;
using System.Globalization;
using UnityEngine;

public class Score
{
	public int profileNumber;
	public string profileId;
	public GameInfo.GameId gameId;
	public float time;
	public float accuracy;
	public int attempts;
	public DateTime dateStamp;
	public int level;
	public bool practice;
	public bool success;

	public Score ()
	{
	}

	public override string ToString()
	{
		string outputData = string.Empty;
		
		// This field order must match the indexes that FromString reads. Booleans are written as
		// True or False.
		outputData += profileNumber + ",";
		outputData += profileId + ",";
		outputData += (int) gameId + ",";
		outputData += time.ToString(CultureInfo.InvariantCulture) + ",";
		outputData += accuracy.ToString(CultureInfo.InvariantCulture) + ",";
		outputData += attempts + ",";
		outputData += dateStamp.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + ",";
		outputData += level + ",";
		outputData += practice + ",";
		outputData += success + ",";
		
		// Drops the trailing comma after the last field.
		outputData = outputData.TrimEnd(',');
		
		outputData += "\n";
		
		return outputData;
	}
	
	public bool FromString(string inputData)
	{
		string [] values = inputData.Split(',');
		
		// Too few fields or any parse error lands in the catch and returns false. Fields assigned
		// before the failing one keep their new values.
		try
		{
			// Whole-number fields are parsed with ToInt16, so a value outside the 16-bit range
			// fails the parse even though the field is an int.
			profileNumber = System.Convert.ToInt16(values[0]);
			profileId = values[1];
			gameId = (GameInfo.GameId) System.Convert.ToInt16(values[2]);
			time = (float) System.Convert.ToDouble(values[3], CultureInfo.InvariantCulture);
			accuracy = (float) System.Convert.ToDouble(values[4], CultureInfo.InvariantCulture);
			attempts = System.Convert.ToInt16(values[5]);
			// Numbers and the timestamp are parsed with a fixed culture, as ToString writes them.
			dateStamp = DateTime.ParseExact(values[6],"dd/MM/yyyy HH:mm:ss",new CultureInfo("en-GB"));
			level = System.Convert.ToInt16(values[7]);
			practice = System.Convert.ToBoolean(values[8]);
			// Older saves have 9 fields without success, so a missing value reads as false.
			success = values.Length >= 10 && System.Convert.ToBoolean(values[9]);
			
			return true;
		}
		catch
		{
			return false;
		}
	}
}
