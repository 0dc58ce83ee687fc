/*
 * Answers compass commands sent from page script, where the command word arrives in the body's
 * ADDR field. "prepare" reports whether the sensor is supported, "open" creates or reuses the
 * compass kept on JSInterActionManager, attaches a reading handler and starts it, and "close"
 * stops, disposes and clears that shared instance. Replies to "prepare" and "open" go back through
 * CallBack as one-element JSON arrays, and every heading reading is pushed to the page the same
 * way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Device.Location;
using Microsoft.Phone.Controls;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class CompassAction : JSInterActionBase
    {
        /// <summary>
        /// Shared by all branches of this instance; the reading handler overwrites it on each
        /// update just before calling back.
        /// </summary>
        string returnValue = string.Empty;

        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody body = jsBodyBase as JSBody;

            string action = body.ADDR;

            double compassValue = double.NaN;


            switch (action)
            {
                case "prepare":
                    // For example, a supported device answers [{"prepare":"true"}]; the reply is
                    // skipped when no callback ID was given.
                    returnValue = "[{\"prepare\":\"" + (Compass.IsSupported ? "true\"}]" : "false\"}]");
                    if (!string.IsNullOrEmpty(callBackID))
                        CallBack(browser, callBackID, returnValue);
                    break;
                case "open":
                    // The compass lives on JSInterActionManager so that "close" can reach it
                    // later; it is built only once, with 150 ms between updates.
                    if (JSInterActionManager.compass == null)
                    {
                        Compass compass = new Compass();
                        compass.TimeBetweenUpdates = TimeSpan.FromMilliseconds(150);
                        JSInterActionManager.compass = compass;

                    }
                    compassValue = double.NaN;
                    JSInterActionManager.compass.CurrentValueChanged += delegate(object s, SensorReadingEventArgs<CompassReading> e)
                    {
                        compassValue = e.SensorReading.TrueHeading;
                        // CallBack is marshalled through the browser's dispatcher so that it runs
                        // on the thread that owns the WebBrowser.
                        browser.Dispatcher.BeginInvoke(delegate()
                        {
                            returnValue = "[{\"heading\":\"" + compassValue.ToString() + "\"}]";
                            CallBack(browser, callBackID, returnValue);
                        });
                    };
                    JSInterActionManager.compass.Start();

                    returnValue = "[{\"open\":\"true\"}]";
                    CallBack(browser, callBackID, returnValue);
                    break;
                case "close":
                    if (JSInterActionManager.compass != null)
                    {
                        JSInterActionManager.compass.Stop();
                        JSInterActionManager.compass.Dispose();
                        JSInterActionManager.compass = null;
                    }
                    break;
            }
        }
    }
}
