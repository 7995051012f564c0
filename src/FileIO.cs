/*
 * Stores named text blobs. On iPhone they are .txt files under a Documents path built by
 * InitFilePath; elsewhere they are PlayerPrefs strings keyed by the name. InitFilePath must run
 * before the iPhone file calls, since they prefix filePath. On iPhone, file errors turn into a
 * returned status string on write, a log entry plus an empty string on read, and a log entry on
 * delete.
 */
using System;
using UnityEngine;
using System.IO;

public class FileIO : ScriptableObject
{
	private static string filePath;

    public static void InitFilePath()
    {
        // On other platforms the path is the parent folder of dataPath plus /Documents/, so
        // /a/b/Data becomes /a/b/Documents/.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            filePath = Application.dataPath.Replace("cube.app/Data", "/Documents/");

        }else{
            // path for th three PC versions (mac, linux, win)
            filePath = Application.dataPath;
            //extract the path only and adding directory to any other platform
            filePath = filePath.Substring(0, filePath.LastIndexOf("/"))+ "/Documents/";
        }
    }

    public static string WriteStringToFile(string fileName, string data, bool append)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string saveFN = filePath + fileName + ".txt";

            try{
                using(StreamWriter SW = new StreamWriter(saveFN, append)){
                    SW.Write(data);
                }
            }catch (Exception e){
                return("Saving error: " + saveFN + " : " + e);
            }
        }else{
            // PlayerPrefs cannot append, so the previous value is read and the new data joined to
            // it; a missing key reads as an empty string.
            if(append)
            {
                string prevData = PlayerPrefs.GetString(fileName);
                data = prevData + data;
            }

            PlayerPrefs.SetString(fileName, data);
            PlayerPrefs.Save();
        }
        // On the PlayerPrefs path the returned text holds the full stored value, including any
        // earlier data that was appended to.
        return("Written: "+data);
    }

    public static string ReadFileToStrings(string fileName)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string opFile = filePath + fileName + ".txt";

            try{
                StreamReader SR = new StreamReader(opFile);

                string text = SR.ReadToEnd();

                SR.Close();

                return text;
            }
            catch(Exception E)
            {
                Debug.Log(E);
                return(string.Empty);
            }
        }else{
            return(PlayerPrefs.GetString(fileName));
        }
    }

    public static void DeleteFile(string fileName)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string deleteMe = filePath + fileName + ".txt";
            try{
                File.Delete(deleteMe);
            }catch(Exception E){
                Debug.Log(E);
            }
        }else{
            PlayerPrefs.DeleteKey(fileName);
            PlayerPrefs.Save();
        }

    }
}
