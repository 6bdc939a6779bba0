/*
 * Registers a file extension for the current user only. The extension key names a type key, and
 * the type key holds a description, an icon and an open command. FileTypeRegistered checks only
 * that the extension key exists, so it says nothing about the type key or its command.
 */
using System.IO;
using Microsoft.Win32;

/// <summary>
/// 注册文件关联。写入当前用户的 Software\Classes（即 HKEY_CLASSES_ROOT 的用户部分），无需管理员权限。
/// </summary>
public class FileTypeRegister
{
    private const string ClassesKey = @"Software\Classes";

    /// <summary>
    /// 扩展名键存在即视为已注册
    /// </summary>
    public static bool FileTypeRegistered(string extendName)
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ClassesKey + "\\" + extendName))
        {
            return key != null;
        }
    }

    /// <summary>
    /// 扩展名键指向 "MindNet.mindnet" 这样的类型键，类型键带描述、图标和打开命令 "exe" "%1"
    /// </summary>
    public static void RegisterFileType(FileTypeRegInfo regInfo)
    {
        // The type name is the exe file name without its extension, joined to the extension:
        // C:\App\MindNet.exe with ".mindnet" gives "MindNet.mindnet".
        string typeName = Path.GetFileNameWithoutExtension(regInfo.ExePath) + regInfo.ExtendName;
        using (RegistryKey classes = Registry.CurrentUser.CreateSubKey(ClassesKey))
        {
            using (RegistryKey extKey = classes.CreateSubKey(regInfo.ExtendName))
            {
                extKey.SetValue("", typeName);
            }
            using (RegistryKey typeKey = classes.CreateSubKey(typeName))
            {
                typeKey.SetValue("", regInfo.Description);
                using (RegistryKey iconKey = typeKey.CreateSubKey("DefaultIcon"))
                {
                    // The ",0" suffix picks the first icon resource in the icon file.
                    iconKey.SetValue("", regInfo.IconPath + ",0");
                }
                using (RegistryKey commandKey = typeKey.CreateSubKey(@"shell\open\command"))
                {
                    // Both the exe path and %1 are quoted, so paths with spaces each reach the
                    // program as a single argument.
                    commandKey.SetValue("", "\"" + regInfo.ExePath + "\" \"%1\"");
                }
            }
        }
    }
}
