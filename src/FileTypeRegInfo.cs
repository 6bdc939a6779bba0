/// <summary>
/// Holds the extension, description, icon path and program path handed to RegisterFileType for one
/// file type; fields are public and unchecked.
/// </summary>
public class FileTypeRegInfo
{
    public string ExtendName;   // 文件扩展名(含 .)
    public string Description;  // 文件类型描述
    public string IconPath; // 图标路径
    public string ExePath;  // 程序路径

            public FileTypeRegInfo()
            {
            }

            public FileTypeRegInfo(string extendName)
            {
                ExtendName = extendName;
            }
}
