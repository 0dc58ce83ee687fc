/*
 * Routes calls made by script in the banner browser to native actions. CallSDK first deserializes
 * the JSON argument string into a body object. It then picks an action by name and runs it with
 * the browser and the callback ID the page supplied, so results can be returned to the page
 * through that ID. Sensor and vibration objects sit in static fields, so they outlive a single
 * call; DisposeResource stops and clears them. The JSBody classes define the JSON shape the page
 * sends.
 */
using System;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Json;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using System.Windows;
using Microsoft.Phone.Shell;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Phone.Net.NetworkInformation;
using System.Device.Location;
using System.Windows.Threading;



using Newtonsoft.Json;
using Microsoft.Phone;
using System.Device;
using Microsoft.Phone.Net;


namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class JSInterActionManager
    {

        /// <summary>
        /// Shared across all calls. DisposeResource stops, disposes and nulls it.
        /// </summary>
        public static Accelerometer accelerometer;
        public static Compass compass;
        public static VibrateController vibrate;
        /// <summary>
        /// actionType is the first ';'-separated part of the page's notify string, for example sms.
        /// jsonParams is the decoded JSON, and callBackID is the third part.
        /// </summary>
        public static void CallSDK(string actionType, string jsonParams, WebBrowser browser, string callBackID)
        {
            JSBodyBase bodyObject = null;
            // Only camera sends BODY as an object with height and width, so it is read as JSBody2;
            // every other name uses JSBody with a string BODY. Deserializing runs before the name
            // is checked, so unhandled names are parsed too.
            if (actionType.Equals("camera"))
                bodyObject = JsonTools.DeSerialize<JSBody2>(jsonParams);
            else
                bodyObject = JsonTools.DeSerialize<JSBody>(jsonParams);

            JSInterActionBase action = null;

            switch (actionType)
            {
                case "accelerometer":
                    action = new AccelerometerAction();
                    break;
                case "camera":
                    action = new CameraAction();
                    break;
                case "compass":
                    action = new CompassAction();
                    break;
                case "deviceInfo":
                    action = new DeviceInfoAction();
                    break;
                // Names like this one leave action null, and so does any name not listed. In both
                // cases nothing runs and no callback is made.
                case "download":
                    break;
                case "getData":
                    action = new GetDataAction();
                    break;
                case "goBack":
                    break;
                case "goForward":
                    break;
                case "href":
                    action = new HrefAction();
                    break;
                case "light":
                    break;
                case "loadAd":
                    action = new LoadAdAction();
                    break;
                case "location":
                    action = new LocationAction();
                    break;
                case "mailto":
                    action = new MailToAction();
                    break;
                case "market":
                    action = new MarketAction();
                    break;
                case "mic":
                    break;
                case "openApp":
                    break;
                case "reLoad":
                    break;
                case "saveImg":
                    action = new SaveImgAction();
                    break;
                case "setData":
                    action = new SetDataAction();
                    break;
                case "sms":
                    action = new SMSAction();
                    break;
                case "stopLoading":
                    break;
                case "tel":
                    action = new TELAction();
                    break;
                case "version":
                    action = new VersionAction();
                    break;
                case "vibrator":
                    action = new VibratorAction();
                    break;
                case "wallpaper":
                    break;
            }

            if (action != null)
                action.DoAction(browser, bodyObject, callBackID);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public static void DisposeResource()
        {

            // Each field is checked for null first, so calling this again, or before any sensor
            // exists, does nothing.
            if (accelerometer != null)
            {
                accelerometer.Stop();
                accelerometer.Dispose();
                accelerometer = null;
            }
            if (compass != null)
            {
                compass.Stop();
                compass.Dispose();
                compass = null;
            }

            if (vibrate != null)
            {
                vibrate.Stop();
                vibrate = null;
            }

        }
    }

    /// <summary>
    /// An empty base, so that CallSDK can hold either body shape in one variable.
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class JSBodyBase
    {
        protected JSBodyBase() { }

    }

    /// <summary>
    /// The body for every action except camera. The DataMember names fix the JSON keys ADDR, SUB
    /// and BODY; what each carries depends on the action, such as the recipient and text for sms or
    /// the storage key for getData.
    /// </summary>
    [DataContract(Namespace = "")]
    public class JSBody : JSBodyBase
    {
        [DataMember(Name = "ADDR")]
        public string ADDR { get; set; }
        [DataMember(Name = "SUB")]
        public string SUB { get; set; }
        [DataMember(Name = "BODY")]
        public string BODY { get; set; }

    }


    [DataContract(Namespace = "")]
    public class JSBody2 : JSBodyBase
    {
        [DataMember(Name = "ADDR")]
        public string ADDR { get; set; }
        [DataMember(Name = "SUB")]
        public string SUB { get; set; }
        [DataMember(Name = "BODY")]
        public Body BODY { get; set; }

    }

    /// <summary>
    /// Size values sent by the camera action. The JSON keys are lowercase height and width, while
    /// the properties are capitalized.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Body
    {
        [DataMember(Name = "height")]
        public double Height { get; set; }
        [DataMember(Name = "width")]
        public double Width { get; set; }

    }
}
