/*
 * Orders FileInfo objects for non-generic sorts such as Array.Sort or ArrayList.Sort. The sort key
 * is chosen once in the constructor and used for every comparison. Names and extensions compare
 * without regard to case, and creation times compare by DateTime value.
 */
using System;
using System.Collections;
using System.IO;

namespace DeviceMan.Config
{
    // 文件排序选项
    public enum SortOption
    {
        FileName, Extension, CreationTime
    }

    // 这是FileInfo的排序类
    public class FileSort : IComparer
    {
        private SortOption mso;
        // 构造函数，传入排序选项进行排序
        public FileSort(SortOption so)
        {
            mso = so;
        }

        // 比较方法，传入待比较的二个FileInfo
        int IComparer.Compare(object a, object b)
        {
            // 转化类型化为新变量，用于比较
            FileInfo c = (FileInfo)a;
            FileInfo d = (FileInfo)b;

            switch (mso)
            {
                case SortOption.FileName:
                    return string.Compare(c.Name, d.Name, true);
                // 文件扩展名按照字母顺序，忽略大小写
                case SortOption.Extension:
                    // GetExtension keeps the leading dot, so "a.TXT" and "b.txt" tie, and a file
                    // with no extension yields "", which sorts before any file that has one.
                    return string.Compare(Path.GetExtension(c.Name), Path.GetExtension(d.Name), true);
                // 文件创建时间排序
                case SortOption.CreationTime:
                    return DateTime.Compare(c.CreationTime, d.CreationTime);
                default:
                    // A value outside the three options makes every pair equal, so the sort
                    // decides the order on its own.
                    return 0;
            }
        }
    } 
}
