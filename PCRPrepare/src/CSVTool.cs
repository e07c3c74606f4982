/*
 * Holds one comma-separated text file in memory as a list of cell arrays, so single cells can be
 * read or changed and the whole table written back. OpenFile must run before GetCell, ModifyCell
 * or SaveFile, because all of them use the table it stores in the shared static field.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PCRPrepare
{
    /// <summary>
    /// CSV文件处理工具
    /// 先OpenFile，Modify Cell，SaveFile。SaveFile将覆盖原文件，谨慎使用
    /// </summary>
    public static class CSVTool
    {
        static List<string[]> m_szCSVFileText;

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="szFileName"></param>
        public static void OpenFile(string szFileName)
        {
            List<string[]> szRowSplitText = new List<string[]>();

            StreamReader sr = new StreamReader(szFileName);

            while (!sr.EndOfStream)
            {
                // Splitting on every comma lets rows have different cell counts, and an empty line
                // becomes a single empty cell.
                string[] szCell = sr.ReadLine().Split(',');
                szRowSplitText.Add(szCell);
            }

            m_szCSVFileText = szRowSplitText;

            sr.Close();
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="szFileName"></param>
        public static void SaveFile(string szFileName)
        {
            int nRowCount = m_szCSVFileText.Count;

            using (StreamWriter ssw = new StreamWriter(szFileName))
            {
                for (int nIndex = 0; nIndex < nRowCount; nIndex++)
                {
                    for (int nIndex1 = 0; nIndex1 < m_szCSVFileText[nIndex].Length; nIndex1++)
                    {
                        // The last cell of each row ends with CRLF instead of a comma, so a row of
                        // cells a, b, c is written as a,b,c followed by CRLF.
                        if (nIndex1 != m_szCSVFileText[nIndex].Length - 1)
                        {
                            ssw.Write(m_szCSVFileText[nIndex][nIndex1] + ",");
                        }
                        else
                        {
                            ssw.Write(m_szCSVFileText[nIndex][nIndex1] + "\r\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定某一单元格，修改其值
        /// </summary>
        /// <param name="Cell"> 单元格位置，第一个为行号，第二个为列号 </param>
        /// <param name="szValue"> 修改后的值 </param>
        public static void ModifyCell(int[] Cell, string szValue)
        {
            // Row and column are 1-based: {1, 1} addresses the first cell of the first row, stored
            // at [0][0].
            m_szCSVFileText[Cell[0] - 1][Cell[1] - 1] = szValue;
        }
        /// <summary>
        /// 指定某一单元格，获取其值
        /// </summary>
        /// <param name="Cell"> 单元格位置，第一个为行号，第二个为列号</param>
        public static string GetCell(int[] Cell)
        {
            return m_szCSVFileText[Cell[0] - 1][Cell[1] - 1];
        }
    }
}
