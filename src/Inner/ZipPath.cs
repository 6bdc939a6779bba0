/*
 * Holds a static file path and rebuilds the temp folder path under UserAppDataPath on each read.
 */
namespace PririRo.Inner
{
    public class ZipPath
    {
        public static string filePath;
        public static string tempFilePath
        {
            get
            {
                return System.Windows.Forms.Application.UserAppDataPath + @"\temp" ;
            }
        }
        
    }
}
