/*
 * Handles a script request to take a photo. It opens the camera task, and when the task completes
 * it draws the photo turned a quarter turn onto a white canvas sized by the request body. That
 * canvas is encoded as JPEG at quality 100 and sent back as JSON holding the Base64 image, or a
 * camera-false result when capture did not succeed. The reply goes through CallBack with the given
 * callback ID.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;
using System.IO.IsolatedStorage;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class CameraAction:JSInterActionBase
    {
        #region 执行相机操作
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
           
                CameraCaptureTask _cameraCaptureTask = new CameraCaptureTask();
               
                string returnValue = string.Empty;
                _cameraCaptureTask.Completed+=(e,_e)=>
                {
                   
                   StringBuilder sb = new StringBuilder();
                    if (_e.TaskResult == TaskResult.OK)
                    {
                        BitmapImage bim = new BitmapImage();
                        bim.SetSource(_e.ChosenPhoto);
                        // The body must be a JSBody2; with any other type the cast gives null and
                        // reading BODY throws.
                        Body body = (jsBodyBase as JSBody2).BODY;
                        Canvas myContentCanvas = new Canvas() {  Width=body.Width, Height=body.Height, Background=new SolidColorBrush( Colors.White)};
                        // Width and height are swapped so that after the -90 degree projection the
                        // photo fills the outer canvas in the other orientation.
                        Canvas myCleanCanvas = new Canvas() { Width = body.Height, Height = body.Width };
                        myCleanCanvas.Background = new ImageBrush() { ImageSource = bim, Stretch = Stretch.Fill };
                        myCleanCanvas.Projection = new PlaneProjection { RotationZ = -90 };
                        myContentCanvas.Children.Add(myCleanCanvas);
                        // Centres the rotated canvas: for a 480 by 800 outer canvas the inner one
                        // is 800 by 480, top is (800-480)/2 = 160 and left is -160, which puts its
                        // centre at (240, 400), the outer canvas's centre, about which the
                        // projection turns it.
                        int top = (int)(myContentCanvas.Height - myContentCanvas.Width) / 2;
                        int left = -top;
                        Canvas.SetTop(myCleanCanvas, top);
                        Canvas.SetLeft(myCleanCanvas, left);
                        WriteableBitmap writeableBitmap = new System.Windows.Media.Imaging.WriteableBitmap(myContentCanvas, null);
                        MemoryStream ms = new MemoryStream();
                        writeableBitmap.SaveJpeg(ms, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, 0, 100);
                        ms.Seek(0, SeekOrigin.Begin);
                        byte[] b = new byte[ms.Length];
                        ms.Read(b, 0, (int)ms.Length);
                        string base64str = Convert.ToBase64String(b);
                        sb.Append(base64str);
                        returnValue = "[{\"camera\":\"true\",\"img\":\"" + sb.ToString() + "\"}]";
                    }
                    else
                    {
                        returnValue = "[{\"camera\":\"false\"}]";
                    }
                    CallBack(browser, callBackID, returnValue);
                };
                _cameraCaptureTask.Show();
        }
        #endregion
    }
}
