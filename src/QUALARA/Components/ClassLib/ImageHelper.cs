/*
 * Provides static GDI+ helpers that convert an image file to another format, write resized
 * thumbnails, save an upload and then thumbnail it, and stamp an image or a line of text onto a
 * picture. Each operation loads a file with Image.FromFile, draws or copies it into a new Bitmap,
 * and saves that bitmap with the ImageFormat that GetImageFormat picks from an extension string.
 * Thumbnail heights come from Height, which keeps the source aspect ratio. Watermark offsets come
 * from the two GetPosition overloads, driven by the Position enum. Paths are joined by plain
 * string concatenation, so directory arguments must already end with a separator, and no state is
 * kept between calls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace QUALARA.Components.ClassLib
{

    /// <summary>
    /// 图像处理帮助类，用于对图像文件的存取、转换、水印设置、截图等处理
    /// </summary>
    public class ImageHelper
    {       
     
        /// <summary>
        /// 10.把图像装换为指定格式的图像
        /// </summary>
        /// <param name="OldImagePath">图像的转换前的指定路径（不包含文件名）</param>
        /// <param name="UploadDirectory">图像的转换后的指定路径（不包含文件名）</param>
        /// <param name="OldFileName">图像的转换前的文件名（包含文件扩展名）</param>
        /// <param name="ThumbnailImageType">新的的图像类型</param>
        /// <param name="NewFileName">图像的转换后的文件名（包含文件扩展名）</param>
        public static void ConvertImageType(string OldImagePath, string UploadDirectory, string OldFileName, string ThumbnailImageType, out string NewFileName)
        {
            // Passes the lowercased extension, a label and the accepted extensions to
            // FileHelper.Postfix before any file is opened; the list holds the same keys that
            // GetImageFormat maps by name.
            FileHelper.Postfix(FileHelper.getExeName(OldFileName).ToLower(), "图片", new string[] { "bmp", "emf", "exif", "gif", "icon", "jpg", "memorybmp", "png", "tiff", "wmf" });

            // Keeps everything before the last dot and appends the new type, so "photo.bmp" with
            // "jpg" becomes "photo.jpg"; a name with no dot makes LastIndexOf return -1 and
            // Substring throw ArgumentOutOfRangeException.
            NewFileName = OldFileName.Substring(0, OldFileName.LastIndexOf(".")) + "."+ ThumbnailImageType;
            
            // Image.FromFile keeps the source file open until Dispose, which is why the source is
            // disposed before the save and delete below.
            Image OldImageFile = Image.FromFile(OldImagePath + OldFileName);

            //设定长宽
            int NewImageWidth = OldImageFile.Width;
            // Width and height are copied unchanged, so only the encoding changes, never the pixel
            // size.
            int NewImageHeight = OldImageFile.Height;

            // GetThumbnailImage at the original size, then a Bitmap copy, gives an image that no
            // longer depends on the source file; this lets both originals be released before
            // saving.
            Image NewImageFile = OldImageFile.GetThumbnailImage(NewImageWidth, NewImageHeight, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
            Bitmap NewBitmap = new Bitmap(NewImageFile);
            // Disposing here, before Save, frees the source file so the new file can be written
            // over it when both paths are the same.
            OldImageFile.Dispose();
            NewImageFile.Dispose();

            // The target is UploadDirectory plus the derived name; the format passed to Save
            // follows ThumbnailImageType, not the old extension.
            string SaveImagePath2 = UploadDirectory + NewFileName;
            NewBitmap.Save(SaveImagePath2, GetImageFormat(ThumbnailImageType));

            NewBitmap.Dispose();

            // The source is removed only when the saved path differs ignoring case; converting
            // "a.jpg" to "jpg" in the same directory writes over the source, and deleting it then
            // would remove the result.
            if (!string.Equals(OldImagePath + OldFileName, SaveImagePath2, StringComparison.OrdinalIgnoreCase))
                File.Delete(OldImagePath + OldFileName);

        }









        #region 图像水印类
        /// <summary>
        /// 图像水印设置类
        /// </summary>
        public enum Position
        {
            /// <summary> 左上 </summary>
            LeftAndTop,
            /// <summary> 左中</summary>
            LeftAndmiddle,
            /// <summary> 左下 </summary>
            LeftAndBottom,
            /// <summary> 中上 </summary>
            MiddleAndTop,
            /// <summary> 正中 </summary>
            MiddleAndMiddle,
            /// <summary> 中下 </summary>
            MiddleAndbottom,
            /// <summary> 右上 </summary>
            RightAndTop,
            /// <summary> 右中</summary>
            RightAndMiddle,
            /// <summary> 右下 </summary>
            RightAndBottom
        };


        /// <summary>
        /// 13.获取图像编码解码器的所有相关信息
        /// </summary>
        /// <param name="ExtName">图像类型</param>
        /// <returns>获取GDI+中的画图时保存文件所对应的文件格式</returns>
        private static System.Drawing.Imaging.ImageFormat GetImageFormat(string ExtName)//获取图像编码解码器的所有相关信息
        {
            // Lowercasing lets "JPG" or "Png" match the lowercase cases below.
            ExtName = ExtName.ToLower();
            //获取GDI+中的画图时保存文件所对应的文件格式
            switch (ExtName)
            {
                // Each key maps to the GDI+ format of the same name; "jpg" is the only key whose
                // name differs from its format name.
                case "bmp":
                    return System.Drawing.Imaging.ImageFormat.Bmp;
                case "emf":
                    return System.Drawing.Imaging.ImageFormat.Emf;
                case "exif":
                    return System.Drawing.Imaging.ImageFormat.Exif;
                case "gif":
                    return System.Drawing.Imaging.ImageFormat.Gif;
                case "icon":
                    return System.Drawing.Imaging.ImageFormat.Icon;
                case "jpg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case "memorybmp":
                    return System.Drawing.Imaging.ImageFormat.MemoryBmp;
                case "png":
                    return System.Drawing.Imaging.ImageFormat.Png;
                case "tiff":
                    return System.Drawing.Imaging.ImageFormat.Tiff;
                case "wmf":
                    return System.Drawing.Imaging.ImageFormat.Wmf;
                default:
                    // Any other string, including "jpeg" or an empty string, falls back to Jpeg,
                    // so Save never receives a null format from this method.
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
            }
        }

        /// <summary>
        /// 16.根据水印枚举设定原来图像与水印图像的相对位置关系
        /// </summary>
        /// <param name="sourceImage">原来图像</param>
        /// <param name="wmImage">水印图像</param>
        /// <param name="position">水印枚举</param>
        /// <param name="xPosition">原来图像x坐标</param>
        /// <param name="yPosition">原来图像y坐标</param>
        private static void GetPosition(Image sourceImage, Image wmImage, Position position, out int xPosition, out int yPosition)
        {
            // Returns the top-left pixel offset for the watermark inside the source; centred axes
            // use integer division, so 801 wide minus 200 gives 300, not 300.5.
            switch (position)
            {
                case Position.LeftAndTop :
                    xPosition = 0;
                    yPosition = 0;
                    break;
                case Position.LeftAndmiddle :
                    xPosition = 0;
                    // Example: source 800x600 with a 200x100 mark gives y = (600 - 100) / 2 = 250.
                    yPosition = (sourceImage.Height - wmImage.Height) / 2;
                    break;
                case Position.LeftAndBottom :
                    xPosition = 0;
                    // Bottom edges sit flush, so y = 600 - 100 = 500 for the example sizes.
                    yPosition = sourceImage.Height - wmImage.Height;
                    break;
                case Position.MiddleAndTop :
                    xPosition = (sourceImage.Width - wmImage.Width) / 2;
                    yPosition = 0;
                    break;
                case Position.MiddleAndMiddle:
                    xPosition = (sourceImage.Width - wmImage.Width) / 2; 
                    yPosition = (sourceImage.Height - wmImage.Height) / 2;
                    break;
                case Position.MiddleAndbottom :
                    xPosition = (sourceImage.Width - wmImage.Width) / 2;
                    yPosition = sourceImage.Height - wmImage.Height;
                    break;
                case Position.RightAndTop :
                    // Right edges sit flush, so x = 800 - 200 = 600 for the example sizes.
                    xPosition = sourceImage.Width - wmImage.Width;
                    yPosition = 0;
                    break;
                case Position.RightAndMiddle :
                    xPosition = sourceImage.Width - wmImage.Width;
                    yPosition = (sourceImage.Height - wmImage.Height) / 2;
                    break;
                // Only this corner keeps a 10-pixel margin: the example gives (590, 490) instead
                // of (600, 500).
                case Position.RightAndBottom:
                    xPosition = sourceImage.Width - wmImage.Width-10;
                    yPosition = sourceImage.Height - wmImage.Height-10;
                    break;
                // Reached only for integer values cast to Position that match no member; it places
                // the mark flush at the bottom-right with no margin.
                default :
                    xPosition = sourceImage.Width - wmImage.Width;
                    yPosition = sourceImage.Height - wmImage.Height;
                    break;
            }
        }

        /// <summary>
        /// 17.根据水印枚举设定原来图像与文本的相对位置关系
        /// </summary>
        /// <param name="thumbnailImage">原来图像</param>
        /// <param name="RightInfo">文本内容</param>
        /// <param name="ForeFont">文本字体</param>
        /// <param name="position">水印枚举</param>
        /// <param name="xPoxition">原来图像x坐标</param>
        /// <param name="yPosition">原来图像y坐标</param>
        private static void GetPosition(Image thumbnailImage, string RightInfo, Font ForeFont, Position position, out int xPoxition, out int yPosition)
        {
            // The text is not measured; its box is estimated as point size times character count
            // wide and twice the point size high.
            int RightInfoLength = RightInfo.Length;
            int wmImageWidth = Convert.ToInt32(ForeFont.SizeInPoints) * RightInfoLength;
            int wmImageHeight = Convert.ToInt32(ForeFont.SizeInPoints) * 2;

            switch (position)
            {
                case Position.LeftAndTop :
                    xPoxition = 0;
                    yPosition = 0;
                    break;
                case Position.LeftAndmiddle :
                    xPoxition = 0;
                    // With the estimated box, a 600-high image and 12-point text give y = (600 -
                    // 24) / 2 = 288.
                    yPosition = (thumbnailImage.Height - wmImageHeight) / 2;
                    break;
                case Position.LeftAndBottom :
                    xPoxition = 0;
                    yPosition = thumbnailImage.Height - wmImageHeight;
                    break;
                case Position.MiddleAndTop :
                    xPoxition = (thumbnailImage.Width - wmImageWidth) / 2;
                    yPosition = 0;
                    break;
                case Position.MiddleAndMiddle :
                    xPoxition = (thumbnailImage.Width - wmImageWidth) / 2;
                    yPosition = (thumbnailImage.Height - wmImageHeight) / 2;
                    break;
                case Position.MiddleAndbottom :
                    xPoxition = (thumbnailImage.Width - wmImageWidth) / 2;
                    yPosition = thumbnailImage.Height - wmImageHeight;
                    break;
                case Position.RightAndTop :
                    xPoxition = thumbnailImage.Width - wmImageWidth;
                    yPosition = 0;
                    break;
                case Position.RightAndMiddle:
                    xPoxition = thumbnailImage.Width - wmImageWidth;
                    yPosition = (thumbnailImage.Height - wmImageHeight) / 2;
                    break;
                // The same 10-pixel margin as the image overload applies only to the bottom-right
                // corner.
                case Position.RightAndBottom :
                    xPoxition = thumbnailImage.Width - wmImageWidth-10;
                    yPosition = thumbnailImage.Height - wmImageHeight-10;
                    break;
                // Covers undefined Position values with a flush bottom-right placement.
                default:
                    xPoxition = thumbnailImage.Width - wmImageWidth;
                    yPosition = thumbnailImage.Height - wmImageHeight;
                    break;
            }
        }


        /// <summary>
        /// 20.产生略缩图(几何类缩小法)
        /// </summary>
        /// <param name="filePath">原来图像路径</param>
        /// <param name="width">宽度</param>
        /// <returns></returns>
        public static void GetThumbnailImage(string filePath, int width)
        {
            // The extension without its dot chooses the save format, so a ".png" source is saved
            // as PNG.
            FileInfo file = new FileInfo(filePath);
            string fileExtension = file.Extension.TrimStart('.');
            // Writes the thumbnail beside the source with "small" prefixed to the file name, so
            // "C:\img\a.jpg" becomes "C:\img\smalla.jpg".
            string IamgeName = filePath.Replace(file.Name, "small" + file.Name);

            Image iSource = Image.FromFile(filePath);
            // Height scales with the requested width and is floored: a 1000x750 source at width
            // 200 gives 150.
            int height = int.Parse(Math.Floor(Height(iSource, width)).ToString());

            // The abort callback always returns true and no callback data is passed; the result is
            // copied into a Bitmap before saving.
            Image thumbnailImage = iSource.GetThumbnailImage(width, height, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
            Bitmap oBitmap = new Bitmap(thumbnailImage);
            oBitmap.Save(IamgeName, GetImageFormat(fileExtension));
            // The source stays open until here, after the save, so this overload cannot write onto
            // its own source path.
            iSource.Dispose();
            thumbnailImage.Dispose();
            oBitmap.Dispose();
        }

        /// <summary>
        /// 21.产生略缩图(几何类缩小法)
        /// </summary>
        /// <param name="filePath">原来图像路径</param>
        /// <param name="width">宽度</param>
        /// <param name="newFilePath">存储图像路径</param>
        /// <returns></returns>
        public static void GetThumbnailImage(string filePath, int width, string newFilePath)
        {
            // Same as the overload above, but the result goes to newFilePath while the format
            // still follows the source extension, not newFilePath's.
            FileInfo file = new FileInfo(filePath);
            string fileExtension = file.Extension.TrimStart('.');

            Image iSource = Image.FromFile(filePath);
            int height = int.Parse(Math.Floor(Height(iSource, width)).ToString());

            Image thumbnailImage = iSource.GetThumbnailImage(width, height, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
            Bitmap oBitmap = new Bitmap(thumbnailImage);
            oBitmap.Save(newFilePath, GetImageFormat(fileExtension));
            iSource.Dispose();
            thumbnailImage.Dispose();
            oBitmap.Dispose();
        }

        /// <summary>
        /// 22.产生略缩图(几何类缩小法)
        /// </summary>
        /// <param name="Width">宽度</param>
        /// <param name="OldImagePath">原图片的存储路径(带"/,例如MyRequest.)</param>
        /// <param name="UploadDirectory">新图片的存储路径(带"/,例如MyRequest.)</param>
        /// <param name="OldFileName">原图片名</param>
        /// <param name="NewFileName">新图片名</param>
        /// <returns></returns>
        public static void GetThumbnailImage(int Width, string OldImagePath, string UploadDirectory, string OldFileName, string ThumbnailImageType, out string NewFileName)
        {
            // Same extension check as ConvertImageType, done before the source is opened.
            FileHelper.Postfix(FileHelper.getExeName(OldFileName).ToLower(), "图片", new string[] { "bmp", "emf", "exif", "gif", "icon", "jpg", "memorybmp", "png", "tiff", "wmf" });

            // The thumbnail name adds "_s" and the requested type: "a.png" with "jpg" gives
            // "a_s.jpg".
            NewFileName = OldFileName.Substring(0, OldFileName.LastIndexOf(".")) + "_s." + ThumbnailImageType;

            Image OldImageFile = Image.FromFile(OldImagePath + OldFileName);
            // Example: a 1024x768 source at Width 256 gives NewHeight 192.
            int NewHeight = int.Parse(Math.Floor(Height(OldImageFile, Width)).ToString());
            // iSource refers to the same object as OldImageFile, so the single Dispose below
            // releases both.
            Image iSource = OldImageFile;

            Image NewImageFile = iSource.GetThumbnailImage(Width, NewHeight, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
            Bitmap NewBitmap = new Bitmap(NewImageFile);

            string SaveImagePath2 = UploadDirectory + NewFileName;
            // The format follows ThumbnailImageType, which matches the extension written into
            // NewFileName; the original file is kept.
            NewBitmap.Save(SaveImagePath2, GetImageFormat(ThumbnailImageType));

            OldImageFile.Dispose();
            NewImageFile.Dispose();
            NewBitmap.Dispose();
        }

        /// <summary>
        /// 23.产生略缩图(GDI+平滑缩小法.)
        /// </summary>
        /// <param name="Width">宽度</param>
        /// <param name="OldImagePath">原图片的存储路径(带"/,例如MyRequest.)</param>
        /// <param name="UploadDirectory">新图片的存储路径(带"/,例如MyRequest.)</param>
        /// <param name="OldFileName">原图片名</param>
        /// <param name="NewFileName">新图片名</param>
        /// <returns></returns>
        public static void GetThumbnailImageByGDI(int Width, string OldImagePath, string UploadDirectory, string OldFileName, string ThumbnailImageType, out string NewFileName)
        {
            // Same checks and naming as the previous overload; only the resizing method differs.
            FileHelper.Postfix(FileHelper.getExeName(OldFileName).ToLower(), "图片", new string[] { "bmp", "emf", "exif", "gif", "icon", "jpg", "memorybmp", "png", "tiff", "wmf" });

            NewFileName = OldFileName.Substring(0, OldFileName.LastIndexOf(".")) + "_s." + ThumbnailImageType;

            Image OldImageFile = Image.FromFile(OldImagePath + OldFileName);
            int NewHeight = int.Parse(Math.Floor(Height(OldImageFile, Width)).ToString());

            // The empty bitmap is created at the target size, and the whole source is scaled into
            // it below.
            Bitmap NewBitmap = new Bitmap(Width, NewHeight);

            Graphics g = Graphics.FromImage(NewBitmap);

            //设置画布的描绘质量
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            // Draws the full source rectangle into the full target rectangle with high-quality
            // bilinear interpolation, resampling every pixel instead of calling GetThumbnailImage.
            g.DrawImage(OldImageFile, new Rectangle(0, 0, NewBitmap.Width, NewBitmap.Height), 0, 0, OldImageFile.Width, OldImageFile.Height, System.Drawing.GraphicsUnit.Pixel);
            // The Graphics must be released before the bitmap it draws on is saved and disposed.
            g.Dispose();

            Image iSource = NewBitmap;
            string SaveImagePath = UploadDirectory + NewFileName;
            // Saved under UploadDirectory with the "_s" name in the format given by
            // ThumbnailImageType.
            iSource.Save(SaveImagePath, GetImageFormat(ThumbnailImageType));

            OldImageFile.Dispose();
            iSource.Dispose();
        }

        /// <summary>
        /// 24.计算略缩图高度
        /// </summary>
        /// <param name="image">原来图像</param>
        /// <param name="width">宽度</param>
        /// <returns>略缩图高度</returns>
        private static double Height(Image image, int width)
        {
            // The aspect ratio is width / Ow * Oh, done in double: a 640x480 source at width 100
            // gives 75.0, and callers floor the value to an int.
            double Ow = image.Width;
            double Oh = image.Height;
            return Convert.ToDouble(width) / Ow * Oh;
        }

        /// <summary>
        /// Passed as the abort delegate to each GetThumbnailImage call; it contains no logic beyond
        /// returning true.
        /// </summary>
        private static bool ThumbnailCallback()
        {
            return true;
        }




        /// <summary>
        /// 25.上传原始图片,同时产生略缩图
        /// </summary>
        /// <param name="Width">略缩图宽度</param>
        /// <param name="InputFile">表单文件输入字段</param>
        /// <param name="UploadDirectoryForOldFile">旧图像上传路径(相对于网站)(带/)</param>
        /// <param name="UploadDirectoryForNewFile">略缩图上传路径(相对于网站)(带/)</param>
        /// <param name="OldFileName">旧图像名</param>
        /// <param name="NewFileName">略缩图名</param>
        /// <returns></returns>
        public static void UpLoadAndThumbnailImage(int Width, HtmlInputFile InputFile, string UploadDirectoryForOldFile, string UploadDirectoryForNewFile, string ThumbnailImageType, out string OldFileName, out string NewFileName)
        {
            // The upload is stored first through FileHelper.SaveAccessory, which returns the
            // stored name in OldFileName; the thumbnail step then reads that file, so this order
            // is required.
            FileHelper.SaveAccessory(InputFile, UploadDirectoryForOldFile, 4194305, out OldFileName);
            // The same directory string is both the upload target and the OldImagePath that the
            // thumbnail step joins with the stored name.
            GetThumbnailImage(Width, UploadDirectoryForOldFile, UploadDirectoryForNewFile, OldFileName, ThumbnailImageType, out NewFileName);
        }

        /// <summary>
        /// Adds a conversion step: the stored upload is first re-encoded to OldImageType, then
        /// thumbnailed as ThumbnailImageType.
        /// </summary>
        public static void UpLoadAndThumbnailImage(int Width, HtmlInputFile InputFile, string UploadDirectoryForOldFile, string UploadDirectoryForNewFile, string OldImageType, string ThumbnailImageType, out string OldFileName, out string NewFileName)
        {
            FileHelper.SaveAccessory(InputFile, UploadDirectoryForOldFile, 4194305, out OldFileName);
            // Source and target directory are the same, and OldFileName is replaced by the
            // converted name; when the extension changes, ConvertImageType deletes the uploaded
            // original.
            ConvertImageType(UploadDirectoryForOldFile, UploadDirectoryForOldFile, OldFileName, OldImageType, out OldFileName);
            // Runs on the converted file, so the thumbnail name derives from the converted name,
            // for example "a.bmp" to "a.jpg" to "a_s.png".
            GetThumbnailImage(Width, UploadDirectoryForOldFile, UploadDirectoryForNewFile, OldFileName, ThumbnailImageType, out NewFileName);
        }
        /// <summary>
        /// 26.上传原始图片,同时产生略缩图
        /// </summary>
        /// <param name="Width">略缩图宽度</param>
        /// <param name="InputFile">表单文件输入字段</param>
        /// <param name="UploadDirectoryForOldFile">旧图像上传路径(相对于网站)(带/)</param>
        /// <param name="UploadDirectoryForNewFile">略缩图上传路径(相对于网站)(带/)</param>
        /// <param name="OldFileName">旧图像名</param>
        /// <param name="NewFileName">略缩图名</param>
        /// <returns></returns>
        public static void UpLoadAndThumbnailImageByGDI(int Width, HtmlInputFile InputFile, string UploadDirectoryForOldFile, string UploadDirectoryForNewFile, string ThumbnailImageType, out string OldFileName, out string NewFileName)
        {
            // Same upload-then-thumbnail order as above, but the thumbnail uses the bilinear GDI+
            // redraw.
            FileHelper.SaveAccessory(InputFile, UploadDirectoryForOldFile, 4194305, out OldFileName);
            GetThumbnailImageByGDI(Width, UploadDirectoryForOldFile, UploadDirectoryForNewFile, OldFileName, ThumbnailImageType, out NewFileName);
        }

        #endregion


        #region  图像加水印

        /// <summary>
        /// 37.按照水印图片给源图片加上水印并且将生成的图片生成到指定文件路径(把图片当作水印文件)
        /// </summary>
        /// <param name="UriOfSourceImage">图片文件的相对路径</param>
        /// <param name="UriOfWatermarkImage">水印文件的相对路径</param>
        /// <param name="UriOfTargetFile">生成的图片文件的相对路径</param>
        /// <param name="position">水印的枚举</param>
        /// <returns>boolean-是否成功将生成的图片生成到指定文件路径</returns>
        public static bool WaterMarkToPhoto(string UriOfSourceImage, string UriOfWatermarkImage, string UriOfTargetFile, Position position)
        {
            // Any exception during loading, drawing or saving is caught and turned into false,
            // with no detail passed back to the caller.
            try
            {
                // The output format follows the source extension, whatever extension
                // UriOfTargetFile carries.
                string filtExtension = FileHelper.getExeName(UriOfSourceImage).ToLower();
                Image sourceImage = Image.FromFile(UriOfSourceImage);
                // The source is redrawn 1:1 into a same-sized 24-bit RGB bitmap, so the result has
                // that pixel format whatever the source had.
                Bitmap bitMap = new Bitmap(sourceImage.Width, sourceImage.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                bitMap.MakeTransparent();
                Graphics graphic = Graphics.FromImage(bitMap);

                //设定输出质量
                graphic.SmoothingMode = SmoothingMode.AntiAlias;
                graphic.DrawImage(sourceImage, new Rectangle(0, 0, sourceImage.Width, sourceImage.Height), 0, 0, sourceImage.Width, sourceImage.Height, GraphicsUnit.Pixel);

                //根据路径获得图片
                Image wmImage = new Bitmap(UriOfWatermarkImage);
                // A second copy of the redrawn bitmap receives the watermark, leaving bitMap
                // unchanged.
                Bitmap wmImageBitmap = new Bitmap(bitMap);

                // Copying the source resolution keeps the source DPI in the saved file; the
                // watermark is still drawn in pixel units.
                wmImageBitmap.SetResolution(sourceImage.HorizontalResolution, sourceImage.VerticalResolution);
                Graphics wmImageGraphics = Graphics.FromImage(wmImageBitmap);

                // These starting values are replaced by GetPosition according to position.
                int xPosition = sourceImage.Width - wmImage.Width;
                int yPosition = sourceImage.Height - wmImage.Height;

                GetPosition(sourceImage, wmImage, position, out xPosition, out yPosition);

                // The watermark is drawn at its own pixel size, unscaled, at the computed offset;
                // any transparency comes only from its own alpha.
                wmImageGraphics.DrawImage(wmImage, new Rectangle(xPosition, yPosition, wmImage.Width, wmImage.Height), 0, 0, wmImage.Width, wmImage.Height, GraphicsUnit.Pixel);

                // After the source is released, the variable is pointed at the watermarked bitmap,
                // so the Save below writes that bitmap.
                sourceImage.Dispose();
                sourceImage = wmImageBitmap;

                //储存图片
                sourceImage.Save(UriOfTargetFile, GetImageFormat(filtExtension));
                //释放图片占用的资源
                sourceImage.Dispose();
                // The intermediate copy and the watermark image are released only on the success
                // path, after saving.
                bitMap.Dispose();
                wmImage.Dispose();
                wmImageBitmap.Dispose();
                wmImageGraphics.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 38.在源图片上加上文本水印并且将生成的图片生成到指定文件路径(加文字当作水印文件)
        /// </summary>
        /// <param name="UriOfSourceImage">源图片的相对路径</param>
        /// <param name="RightInfo">文本内容</param>
        /// <param name="ForeFont">水印字体</param>
        /// <param name="ForeColor">水印字体颜色</param>
        /// <param name="UriOfTargetFile">生成的图片文件的相对路径</param>
        /// <param name="position">水印枚举</param>
        /// <returns>boolean-是否成功生成水印图片</returns>
        //(在源图片上加上文本水印并且将生成的图片生成到指定文件路径)
        public static bool WaterMarkToTxt(string UriOfSourceImage, string RightInfo, Font ForeFont, Color ForeColor, string UriOfTargetFile, Position position)
        {
            try
            {
                string filtExtension = FileHelper.getExeName(UriOfSourceImage).ToLower();

                // The same size estimate as the text GetPosition overload, here converted with
                // ToInt16.
                int RightInfoLength = RightInfo.Length;
                int wmImageWidth = System.Convert.ToInt16(ForeFont.SizeInPoints) * RightInfoLength;
                int wmImageHeight = System.Convert.ToInt16(ForeFont.SizeInPoints) * 2;

                // The source is loaded and redrawn into a 24-bit bitmap exactly as in
                // WaterMarkToPhoto.
                Image sourceImage = Image.FromFile(UriOfSourceImage);
                Bitmap bitMap = new Bitmap(sourceImage.Width, sourceImage.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                bitMap.MakeTransparent();
                Graphics graphic = Graphics.FromImage(bitMap);

                //设定输出质量
                graphic.SmoothingMode = SmoothingMode.AntiAlias;
                graphic.DrawImage(sourceImage, new Rectangle(0, 0, sourceImage.Width, sourceImage.Height), 0, 0, sourceImage.Width, sourceImage.Height, GraphicsUnit.Pixel);

                //获得水印图片
                Bitmap wmImageBitmap = new Bitmap(bitMap);
                Graphics wmImageGraphics = Graphics.FromImage(wmImageBitmap);

                int xPosition = sourceImage.Width - wmImageWidth;
                int yPosition = sourceImage.Height - wmImageHeight;

                //这个位置控制水印文字放置的位置
                GetPosition(sourceImage, RightInfo, ForeFont, position, out xPosition, out yPosition);

                // The layout rectangle starts at the computed offset and is as large as the whole
                // image, so text shorter than the image is placed only by this corner; anything
                // beyond the bitmap edges is not drawn.
                Rectangle rectangle = new Rectangle(xPosition, yPosition, sourceImage.Width, sourceImage.Height);
                Brush brush = new SolidBrush(ForeColor);
                // DrawString lays the text out inside the rectangle using the given font and a
                // solid brush of ForeColor.
                wmImageGraphics.DrawString(RightInfo, ForeFont, brush, (RectangleF)rectangle);
                // The source can be released here because all its pixels are already in
                // wmImageBitmap.
                sourceImage.Dispose();

                //储存图片
                wmImageBitmap.Save(UriOfTargetFile, GetImageFormat(filtExtension));

                //释放图片占用的资源
                wmImageGraphics.Dispose();
                // Only the graphics and the watermarked bitmap are released here, after the file
                // is written.
                wmImageBitmap.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 39.在源图片上加上文本水印并且将生成的图片生成到指定文件路径(加文字当作水印文件 & 水印文本背景)
        /// </summary>
        /// <param name="UriOfSourceImage">源图片的相对路径</param>
        /// <param name="RightInfo">文本内容</param>
        /// <param name="ForeFont">水印字体</param>
        /// <param name="ForeColor">水印字体颜色</param>
        /// <param name="BGColor">水印背景颜色</param>
        /// <param name="UriOfTargetFile">生成的图片文件的相对路径</param>
        /// <param name="position">水印枚举</param>
        /// <returns>boolean-是否成功生成水印图片</returns>
        public static bool WaterMarkToTxt(string UriOfSourceImage, string RightInfo, Font ForeFont, Color ForeColor, Color BGColor, string UriOfTargetFile, Position position)
        {
            // Same flow as the overload without a background, plus a filled box drawn behind the
            // text.
            try
            {
                string filtExtension = FileHelper.getExeName(UriOfSourceImage).ToLower();

                int RightInfoLength = RightInfo.Length;
                int wmImageWidth = System.Convert.ToInt16(ForeFont.SizeInPoints) * RightInfoLength;
                int wmImageHeight = System.Convert.ToInt16(ForeFont.SizeInPoints) * 2;

                Image sourceImage = Image.FromFile(UriOfSourceImage);
                Bitmap bitMap = new Bitmap(sourceImage.Width, sourceImage.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                bitMap.MakeTransparent();
                Graphics graphic = Graphics.FromImage(bitMap);

                //设定输出质量
                graphic.SmoothingMode = SmoothingMode.AntiAlias;
                graphic.DrawImage(sourceImage, new Rectangle(0, 0, sourceImage.Width, sourceImage.Height), 0, 0, sourceImage.Width, sourceImage.Height, GraphicsUnit.Pixel);

                //获得水印图片
                Bitmap wmImageBitmap = new Bitmap(bitMap);
                Graphics wmImageGraphics = Graphics.FromImage(wmImageBitmap);

                int xPosition = sourceImage.Width - wmImageWidth;
                int yPosition = sourceImage.Height - wmImageHeight;

                //这个位置控制水印文字放置的位置
                GetPosition(sourceImage, RightInfo, ForeFont, position, out xPosition, out yPosition);

                // The rectangle runs from the offset to the image size beyond it; on an 800x600
                // image with offset (500, 540), the filled area that lands on the bitmap runs from
                // that point to the right and bottom edges.
                Rectangle rectangle = new Rectangle(xPosition, yPosition, sourceImage.Width, sourceImage.Height);

                Brush BGbrush = new SolidBrush(BGColor);
                // The background is painted first, so the text drawn next stays visible on top of
                // it.
                wmImageGraphics.FillRectangle(BGbrush, rectangle);

                Brush brush = new SolidBrush(ForeColor);
                // Text goes over the filled area with ForeColor, laid out in the same rectangle as
                // the background.
                wmImageGraphics.DrawString(RightInfo, ForeFont, brush, (RectangleF)rectangle);
                sourceImage.Dispose();

                //储存图片
                wmImageBitmap.Save(UriOfTargetFile, GetImageFormat(filtExtension));

                //释放图片占用的资源
                wmImageGraphics.Dispose();
                // The result is saved in the source's format before these resources are released.
                wmImageBitmap.Dispose();
                return true;
            }
            catch
            {
                // Any failure, including a missing source file or an invalid target path, ends
                // here with false.
                return false;
            }
        }
        #endregion

    }
}
