using System;
using System.Collections.Generic;
using System.IO;

namespace PCRPrepare
{
    /// <summary>
    /// 文件管理静态类,负责与文件存取相关的所有操作
    /// </summary>
    public static class FileManager
    {
        /// <summary>
        /// 程序使用过的文件清单,读写单元
        /// 因要作为静态类成员,故使用field+属性的方式
        /// </summary>
        static List<FilePathPair> m_FilePath;
        /// <summary>
        /// 程序使用过的文件清单,值读取单元
        /// </summary>
        public static List<FilePathPair> FilePath
        {
            get { return m_FilePath; }                //Get方法内部调用私有字段
            set { m_FilePath = value; }               //Set方法内部调用私有字段
        }
        /// <summary>
        /// 缩略路径组合的Lis
        /// </summary>
        public static List<string> ShorenPathList       
        {
            get 
            {
                List<string> temp = new List<string>();  
                // m_FilePath is never created in this class, so FilePath must be assigned before
                // any member here is used, or these loops throw.
                for (int i = 0; i < m_FilePath.Count; i++)   
                {
                    temp.Add(m_FilePath[i].szShortenPath);
                }
                return temp;
            }
        }
        /// <summary>
        /// 获取全路径
        /// </summary>
        /// <param name="szShortenPath"></param>
        /// <returns></returns>
        public static string GetFullPathByShortenPath(string szShortenPath)
        {
            for (int i =0;i<m_FilePath.Count;i++)
            {
                if (m_FilePath[i].szShortenPath == szShortenPath)
                {
                    return m_FilePath[i].szFullPath;  //找到就返回需要的内容
                }
            }
            // Returns null when no entry has this shortened path. Two full paths can share one
            // shortened path, and the first match (the most recent) wins.
            return null;
        }
        /// <summary>
        /// 向文件路径的管理列表中添加文件路径
        /// </summary>
        /// <param name="szPath">需添加的路径</param>
        public static void UpdateFileHistory(string szPath)      
        {
            // Only the empty string is turned away here; null goes on to the comparison.
            if (szPath == "")         //文件名为空
            {
                return;
            }
            for (int i = 0; i < m_FilePath.Count; i++)
            {
                // This is an equality test: any stored full path equal to szPath
                // counts as already present.
                if (m_FilePath[i].szFullPath == szPath)        //文件名已存在，则删除原有文件名
                {
                    m_FilePath.RemoveAt(i);
                    i--;
                }
            }
            // The newest file always sits at index 0. Nothing here caps the list length.
            m_FilePath.Insert(0, new FilePathPair(szPath));   //在0位置插入新文件名，Insert方法将导致原来该位置以及之后的对象后移一位
            if (FileRecordChangeCallback != null)
            {
                // Subscribers get a newly built list of shortened paths, not the stored pairs.
                FileRecordChangeCallback(ShorenPathList);
            }
            return;
        }

        /// <summary>
        /// 委托声明，配方文件路径更改时的回调函数类型
        /// </summary>
        /// <param name="FileRecordList"> 最新的缩略路径列表 </param>
        public delegate void FileChanged(List<string> FileRecordList);
        /// <summary>
        ///  引用types为委托类型变量类型的变量
        /// </summary>
        public static event FileChanged FileRecordChangeCallback;


        /// <summary>
        /// 一对文件路径，包含完整路径和缩略路径
        /// </summary>
        public class FilePathPair                
        {
            /// <summary>
            /// 带入全路径,自动生成缩略路径
            /// </summary>
            /// <param name="FileFullPath"></param>
            public FilePathPair(string FileFullPath)
            {
                szFullPath = FileFullPath;
                // Example: "C:\Data\Recipes\run1.csv" (24 chars) becomes "C:\Da.....\run1.csv":
                // the first five characters, five dots, a backslash and the file name. Paths of 15
                // characters or fewer are kept whole.
                if (FileFullPath.Length > 15)        
                {
                    szShortenPath = FileFullPath.Substring(0, 5) + ".....\\" + Path.GetFileName(FileFullPath);
                    //Substring方法，从指定位置起，包括之后起指定长度的子串
                    //Path.GetFileName(),从完整路径中获取最后的文件名
                }
                else
                {
                    szShortenPath = FileFullPath;
                }
            }
            /// <summary>
            /// 文件的完整路径
            /// </summary>
            public string szFullPath { get; set; }         //根据实际使用情况，将字段替换成属性以用于控制“访问级别”
            /// <summary>
            /// 文件的缩略路径
            /// </summary>

            public string szShortenPath { get; set; }
        }

    }
}
