/*
 * Answers accelerometer commands from page script, chosen by the command's ADDR: "prepare" reports
 * whether the device has an accelerometer, "open" starts the sensor shared through
 * JSInterActionManager and streams readings back to the page, and "close" stops and releases it.
 * Replies are JSON array strings sent through CallBack with the caller's callback id.
 */
using System;
using System.Xml.Linq;
using System.ServiceModel.Web;
using System.IO.IsolatedStorage;
using System.Device.Location;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 重力加速计指令
    /// </summary>
    public class AccelerometerAction : JSInterActionBase
    {
        /// <summary>
        /// Holds the latest reply; every sensor reading overwrites it before its callback.
        /// </summary>
        private string returnValue = string.Empty;

        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody _jsBody = jsBodyBase as JSBody;
            string _addr = _jsBody.ADDR;

            switch (_addr)
            {
                case "prepare":
                    returnValue = "[{\"prepare\":\"" + (Accelerometer.IsSupported ? "true\"}]" : "false\"}]");
                    // Replies only when a callback id was given, unlike "open", which always calls
                    // back.
                    if (!String.IsNullOrEmpty(callBackID)) CallBack(browser, callBackID, returnValue);
                    break;
                case "open":
                    // The sensor is created once and shared; "close" sets it back to null, so the
                    // next "open" builds a new one.
                    if (JSInterActionManager.accelerometer == null)
                    {
                        Accelerometer _accelerometer = new Accelerometer();
                        _accelerometer.TimeBetweenUpdates = TimeSpan.FromMilliseconds(150);       // 150毫秒间隔
                        JSInterActionManager.accelerometer = _accelerometer;
                    }
                    // Each "open" adds another handler, so after two opens every reading is sent
                    // twice. Each axis is rounded to one decimal: an X of -0.4321 becomes -4.321,
                    // rounds to -4 and yields -0.4.
                    JSInterActionManager.accelerometer.CurrentValueChanged += (object sender, SensorReadingEventArgs<AccelerometerReading> _e) =>
                    {
                        returnValue = "[{\"x\":\"" + Math.Round(_e.SensorReading.Acceleration.X * 10f) / 10f +
                                        "\",\"y\":\"" + Math.Round(_e.SensorReading.Acceleration.Y * 10f) / 10f +
                                        "\",\"z\":\"" + Math.Round(_e.SensorReading.Acceleration.Z * 10f) / 10f +
                                        "\"}]";

                        // Readings arrive off the UI thread, so the script call is marshalled onto
                        // the browser's dispatcher.
                        browser.Dispatcher.BeginInvoke(() =>
                        {
                            CallBack(browser, callBackID, returnValue);
                        });
                    };
                    JSInterActionManager.accelerometer.Start();
                    // Initializing also counts as opened, since the sensor need not be ready right
                    // after Start.
                    if (JSInterActionManager.accelerometer.State == SensorState.Ready || JSInterActionManager.accelerometer.State == SensorState.Initializing)
                        returnValue = "[{\"open\":\"true\"}]";
                    else
                        returnValue = "[{\"open\":\"false\"}]";
                    CallBack(browser, callBackID, returnValue);
                    break;
                case "close":
                    if (JSInterActionManager.accelerometer != null)
                    {
                        JSInterActionManager.accelerometer.Stop();
                        JSInterActionManager.accelerometer.Dispose();
                        JSInterActionManager.accelerometer = null;
                    }
                    break;
            }
        }
    }
}
