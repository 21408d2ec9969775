/*
 * Reads a text file into an array of strings, one entry per meaningful line. ReadStringData trims
 * spaces and tabs from each line and skips blank lines and lines starting with '!'. From every
 * other line it keeps only the trimmed text after the first colon. A read error is shown in a
 * message box instead of being thrown, and the lines gathered before it are still returned.
 * GetFirstDouble splits a leading number off a line whose values are separated by spaces or tabs.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace SolvaBex
{

    //  class that handles reading of strings from a textfile

	public class DataStorage
	{

		public DataStorage()
		{
		}


        //  parses a string array to read and return a string value from a file

        public static string[] ReadStringData(string DirectoryPath, string FileName)
        {
            ArrayList IntermediateStringArray = new ArrayList();
            string ImportedLine, ParsedLine;
            string TrimChars = " \t";
            int TestCharIndex;
            FileStream FileObj;
            StreamReader StreamObj;

            // The path is DirectoryPath and FileName joined with no separator added, so
            // DirectoryPath must end with one.
            try
            {
                // open the file
                FileObj = new FileStream((DirectoryPath + FileName), FileMode.Open, FileAccess.Read);
                StreamObj = new StreamReader(FileObj);
                StreamObj.BaseStream.Seek(0, SeekOrigin.Begin);

                // start reading

                while ((ImportedLine = StreamObj.ReadLine()) != null)
                {

                    ParsedLine = ImportedLine.Trim(TrimChars.ToCharArray());

                    //  ignore empty lines and anything that starts wiith "!"  

                    if (ParsedLine == "") continue;
                    if (ParsedLine[0] == '!') continue;

                    // With no colon, IndexOf gives -1, so Substring(0) keeps the whole line;
                    // "Gain: 3" becomes "3".
                    TestCharIndex = ParsedLine.IndexOf(":");

                    // keep the text after the first ':' (the whole line if there is none)

                    ParsedLine = ParsedLine.Substring(TestCharIndex + 1);
                    ParsedLine = ParsedLine.Trim(TrimChars.ToCharArray());
                    IntermediateStringArray.Add(ParsedLine);

                };
            }

            catch (Exception Error)
            {
                // A missing or unreadable file yields an empty array.
                MessageBox.Show("Error " + Error.ToString() + " reading string file " + DirectoryPath + FileName);
            }

            string[] ReturnStringArray = new string[IntermediateStringArray.Count];

            for (int i = 0; i < IntermediateStringArray.Count; i++)
            {
                ReturnStringArray[i] = (string)IntermediateStringArray[i];
            }

            return ReturnStringArray;
        }

		/// <summary>
		/// With ParsedLine "1.5 2.0", this returns 1.5 and leaves ParsedLine as "2.0"; with no
		/// space or tab, the whole line is parsed and ParsedLine is left unchanged.
		/// </summary>
		private static double GetFirstDouble(ref string ParsedLine, string TrimChars)
		{
			int EndParameterIndex = ParsedLine.IndexOfAny(TrimChars.ToCharArray());
			string ParameterString;

			if (EndParameterIndex != -1)
			{
				ParameterString = ParsedLine.Substring(0, EndParameterIndex);
				ParsedLine = ParsedLine.Substring(EndParameterIndex);
				ParsedLine = ParsedLine.Trim(TrimChars.ToCharArray());
			}
            else ParameterString = String.Copy(ParsedLine);
   
            return Convert.ToDouble(ParameterString);
    
		}

    }
}
