/*
 * Reads a comma-separated file into a list of rows, each row holding the fields of one line split
 * at every comma, and writes such a list back out. GetCell and ModifyCell address a cell by a
 * one-based {row, column} pair, so callers can use spreadsheet-style positions.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ExportFile
{
    public static class CSVTool
    {
        static List<string[]> m_szCSVFileText;
        /// <summary>
        /// Each line becomes one array. A blank line still yields one empty field, because Split
        /// always returns at least one element.
        /// </summary>
        public static List<string[]> GetSourceFileStringArray(String szFileName)
        {
            List<string[]> content = new List<string[]>();
            StreamReader sr = new StreamReader(szFileName);
            while (!sr.EndOfStream)
            {
                string str = sr.ReadLine();
                string[] s = str.Split(',');
                content.Add(s);
            }
            sr.Close();
            return content;
        }
        /// <summary>
        /// Reads the same way as GetSourceFileStringArray, but keeps the rows in the static field
        /// instead of returning them.
        /// </summary>
        public static void OpenFile(String szFileName)
        {
            List<string[]> content = new List<string[]>();
            StreamReader sr = new StreamReader(szFileName);
            while (!sr.EndOfStream)
            {
                string str = sr.ReadLine();
                string[] s = str.Split(',');
                content.Add(s);
            }
            m_szCSVFileText = content;
            sr.Close();

        }


        /// <summary>
        /// The fields of a row are joined with commas, and each row ends in CR LF. A row with no
        /// fields writes nothing.
        /// </summary>
        public static void SaveFile(List<string[]> originData,string szFileName)
        {
            StreamWriter sw = new StreamWriter(szFileName);
            for (int i = 0; i < originData.Count;i++)
            {
                for (int j = 0; j < originData[i].Length; j++)
                {
                    if (j != originData[i].Length - 1)
                    {
                        sw.Write(originData[i][j] + ",");
                    }
                    else
                    {
                        sw.Write(originData[i][j] + "\r\n");
                    }
                    
                }
              
                
            }
            sw.Close();
        }


        /// <summary>
        /// Example: Cell {2, 4} writes originData[1][3], the fourth field of the second line.
        /// </summary>
        public static void ModifyCell(ref List<string[]> originData,int []Cell,string szValue)
        {         
            originData[Cell[0] - 1][Cell[1] - 1] = szValue;                            
        }
        public static string GetCell(List<string[]> originData,int []Cell)
        {
            // A cell past the end of a short report reads as empty, so the export skips that well.
            if (Cell[0] > originData.Count || Cell[1] > originData[Cell[0] - 1].Length) return "";
            return originData[Cell[0] - 1][Cell[1] - 1];
        }

       
    }
}
