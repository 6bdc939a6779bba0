/*
 * Static helpers that move image data between files, byte arrays, GDI+ bitmaps and WPF Image
 * controls. They also build paths for image files kept under the app's temp folder. The file
 * helpers catch IO errors and report failure through their return value. The bitmap converters let
 * null and decoding errors propagate. GetExImagePath and CreateExImagePath build the same
 * temp\image\identifier path.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using WinForms = System.Windows.Forms;

namespace PririRo.Inner
{
    class ImageExportUtil
    {
        /// <summary>
        /// 読み込む
        /// </summary>
        public static byte[] ReadFileToByte(string fileName)
        {
            FileStream pFileStream = null;
            // Starts as an empty array, so any failure (missing file, denied access) returns zero
            // bytes, which callers cannot tell apart from an empty file.
            byte[] pReadByte = new byte[0];
            try
            {
                pFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(pFileStream);
                reader.BaseStream.Seek(0, SeekOrigin.Begin);    //将文件指针设置到文件开
                pReadByte = reader.ReadBytes((int)reader.BaseStream.Length);
                return pReadByte;
            }
            catch
            {
                return pReadByte;
            }
            finally
            {
                if (pFileStream != null) pFileStream.Close();
            }
        }

        /// <summary>
        /// 書き込む
        /// </summary>
        public static bool WriteByteToFile(byte[] pReadByte, string fileName)
        {
            FileStream pFileStream = null;
            try
            {
                // FileMode.Create truncates an existing file, and every exception becomes false,
                // so a failed call can leave an empty or partial file behind.
                pFileStream = new FileStream(fileName, FileMode.Create);
                pFileStream.Write(pReadByte, 0, pReadByte.Length);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (pFileStream != null)
                    pFileStream.Close();
            }
            return true;
        }

        public static System.Drawing.Image byteArrayToImage(byte[] byteArrayIn)
        {
            if (byteArrayIn == null) { return null; }

            // GDI+ reads from the stream for as long as the image lives, so it stays open.
            MemoryStream ms = new MemoryStream(byteArrayIn);
            System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
            ms.Flush();
            return img;
        }

        /// <summary>
        /// Encodes to PNG, decodes that into a WPF BitmapImage and wraps it in a new Image control;
        /// the passed-in bitmap is disposed, so callers must not use it afterwards.
        /// </summary>
        public static System.Windows.Controls.Image Bitmap2Image(System.Drawing.Bitmap bitmap)
        {
            // ビットマップオブジェクトをバイト配列に変換
            MemoryStream memoryStream = new MemoryStream();
            bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

            // バイト配列からWPF対応の画像を作成
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // ToArray copies the encoded bytes into a separate stream, so disposing the first
            // stream afterwards does not affect the BitmapImage.
            bitmapImage.StreamSource = new MemoryStream(memoryStream.ToArray());
            bitmapImage.EndInit();

            // メモリストリームを破棄
            memoryStream.Dispose();

            // ビットマップを破棄
            bitmap.Dispose();

            // 画像コントロールを作成して画像を設定
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            img.Source = bitmapImage;
            return img;
        }

        /// <summary>
        /// バイト配列→Bitmap
        /// </summary>
        public static System.Drawing.Bitmap BytesToBitmap(byte[] Bytes)
        {
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream(Bytes);
                // A null array makes the MemoryStream constructor throw ArgumentNullException, and
                // undecodable data makes the Bitmap constructor throw ArgumentException; both
                // propagate. The clone is returned while the stream-backed original is disposed.
                using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(stream))
                {
                    return (System.Drawing.Bitmap)image.Clone();
                }
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            catch (ArgumentException ex)
            {
                throw ex;
            }
            finally
            {
                stream?.Dispose();
                stream?.Close();
            }
        }


        /// <summary>
        /// Bitmap→バイト配列
        /// </summary>
        public static Byte[] BitmapToBytes(System.Drawing.Bitmap bitmap)
        {
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream();
                // Saving in RawFormat keeps the bitmap's own encoding rather than converting it. A
                // bitmap made in memory has no encoder for its format, so it is saved as PNG.
                bitmap.Save(stream, bitmap.RawFormat.Equals(ImageFormat.MemoryBmp) ? ImageFormat.Png : bitmap.RawFormat);
                // ToArray returns every written byte regardless of the stream position.
                return stream.ToArray();
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            finally
            {
                stream.Close();
            }
        }


        public static string GetExImagePath(string identifier)
        {
            // Only looks the file up and never creates the folder; for example, a.png maps to
            // UserAppDataPath\temp\image\a.png, or "" when that file is absent.
            string imageDir = ZipPath.tempFilePath + @"\image";
            string path = imageDir + "\\" + identifier;
            if (!System.IO.File.Exists(path))
            {
                return "";
            }
            return path;
        }

        public static string CreateExImagePath(string identifier)
        {
            string imageDir = ZipPath.tempFilePath + @"\image";


            // Creates the image folder on first use so the caller can write to the returned path;
            // the file itself is not created.
            if (!System.IO.Directory.Exists(imageDir))
            {
                System.IO.Directory.CreateDirectory(imageDir);
            }
            string path = imageDir + "\\" + identifier;

            return path;
        }
    }
}
