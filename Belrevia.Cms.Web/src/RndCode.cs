/*
 * Produces a verification-code image. It draws GenNum digits from a cryptographic generator and
 * stores them in session: lCode when s is L, used by the login page, otherwise pCode. It then
 * paints them over ten random lines on a GenWid by 18 bitmap and returns a GIF. The colors come
 * from named-color query values.
 */
namespace Belrevia.Cms.Web {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text;
    using System.Drawing.Imaging;
    using System.Security.Cryptography;
    using System.Web.UI;

    /// <summary> 生成随机数字 </summary>
    public class RndCode : System.Web.UI.Page {

        /// <summary> 页面 </summary>
        protected void Page_Load( object sender, System.EventArgs e ) {
            // Math.Min caps only the upper end: n=15 gives 10 digits and w=300 gives a width of
            // 200 pixels.
            int GenNum = Math.Min( Convert.ToInt32( Request.QueryString["n"].Trim() ), 10 );
            int GenWid = Math.Min( Convert.ToInt32( Request.QueryString["w"].Trim() ), 200 );
            string ftcolor = Request.QueryString["ftcolor"].Trim();
            string bgcolor = Request.QueryString["bgcolor"].Trim();
            string drcolor = Request.QueryString["drcolor"].Trim();
            // 设置验证码文本字体 
            string rndFont = "Arial";
            int rndSize = 9; // 验证码字体大小
            int code = 0; // 临时生成的验证码
            Random rnd = new Random();
            StringBuilder rndCode = new StringBuilder(); // 声明构造生成验证码的字符串
            using( RandomNumberGenerator rng = RandomNumberGenerator.Create() ) {
                byte[] buf = new byte[1];
                for( int j = 0; j < GenNum; j++ ) {
                    // Bytes of 252 or more are redrawn, so the 252 remaining values split evenly,
                    // 28 each, over the modulo results 0 to 8. Codes therefore use only those nine
                    // digits.
                    do { rng.GetBytes( buf ); } while( buf[0] >= 252 );
                    code = buf[0] % 9;
                    rndCode.Append( code.ToString() );
                }
            }
            // 数据保存到MySession["lCode"] 共后面程序验证使用  
            if( Request.QueryString["s"] == "L" ) {
                Session["lCode"] = rndCode.ToString();
            } else {
                Session["pCode"] = rndCode.ToString();
            }
            // 确定背景及字体颜色
            Color bc = System.Drawing.Color.FromName( bgcolor );
            Color fc = Color.FromName( ftcolor );
            // 声明字体，字体类型：Font字体实例化类
            Font ft = new Font( rndFont, rndSize, FontStyle.Bold );
            // 声明裁定位图（高、宽）
            Bitmap bmp = new Bitmap( GenWid, 18, PixelFormat.Format32bppArgb );
            // 声明显示范围区域
            Graphics g = Graphics.FromImage( bmp );
            Rectangle r = new Rectangle( 0, 0, GenWid, 18 );
            // 画背景            
            g.FillRectangle( new SolidBrush( bc ), r );
            // 画干扰线
            for( int i = 0; i < 10; i++ ) {
                // Random.Next(max) returns 0 to max-1, so every endpoint lies inside the bitmap.
                int rx1 = rnd.Next( bmp.Width );
                int rx2 = rnd.Next( bmp.Width );
                int ry1 = rnd.Next( bmp.Height );
                int ry2 = rnd.Next( bmp.Height );
                g.DrawLine( new Pen( Color.FromName( drcolor ) ), rx1, ry1, rx2, ry2 );
            }
            // 写入图片中 
            g.DrawString( rndCode.ToString(), ft, new SolidBrush( fc ), 1, 1 );
            // 将流放入客户端
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // The image is saved to memory before disposal, so its bytes outlive the cleanup
            // below.
            bmp.Save( ms, System.Drawing.Imaging.ImageFormat.Gif );
            // 释放图片资源
            g.Dispose();
            bmp.Dispose();
            // ClearContent drops any buffered page markup, so only the GIF bytes are sent.
            Response.ClearContent();
            Response.ContentType = "image/gif";
            Response.BinaryWrite( ms.ToArray() );
            Response.End();
        }
    }
}
