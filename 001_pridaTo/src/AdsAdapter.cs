/*
 * Chooses and runs the ad-network adapter for a rationsModel, keeping one current adapter in a
 * static field shared by every caller. GetAdResponse maps the model's type to a PriveVoNetwork
 * value, builds the matching adapter, calls finish() on the previous adapter, stores the new one
 * and calls handle() to start its request. For SmartMad and CalnoNo, FileExists first checks that
 * the SDK assembly loads; if it does not, the view's PriorityRefresh is asked to move on to
 * another ration. GetAdapter builds an adapter by reflection instead of by direct construction.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using pridaTo.Model;
using System;
using pridaTo.Common;

namespace pridaTo
{
    /// <summary>
    /// 适配器工厂类
    /// </summary>
    abstract class AdsAdapter
    {
        /// <summary>
        /// 实例化当前类
        /// </summary>
        private static AdsAdapter adapter;
        /// <summary>
        /// Holds the most recently built CustomAdapter; it stays set after a non-custom adapter
        /// later replaces it in adapter.
        /// </summary>
        private static CustomAdapter CustomAd;
        /// <summary>
        /// 广告的请求方法
        /// </summary>
        abstract internal void handle();
        /// <summary>
        /// 广告被点击的相应方法
        /// </summary>
        abstract internal void click();
        /// <summary>
        /// 销毁资源
        /// </summary>
        abstract internal void finish();
        /// <summary>
        /// 反射dll,构造相应实例
        /// </summary>
        internal static AdsAdapter GetAdapter(rationsModel model)
        {
            // Only SmartMad is handled; every other network gets null.
            PriveVoNetwork network = (PriveVoNetwork)model.type;
            switch (network)
            {
                case PriveVoNetwork.SmartMad:
                    if (FileExists("SmartMad.Ads.WindowsPhone7"))
                    {
                        // The name is resolved inside the welrovo-WP7-sdk assembly by
                        // getNetworkAdapter rather than by constructing the class here.
                        return getNetworkAdapter("SmartMadAdapter", model);
                    }
                    else
                        return null;
                    break;
                default:
                    return null;
            }
            return null;
        }
        /// <summary>
        /// 构造相应的适配器
        /// </summary>
        private static AdsAdapter getNetworkAdapter(string typeName, rationsModel model)
        {
            // Looks the adapter type up by name in the assembly "welrovo-WP7-sdk"; the type must
            // have a public constructor taking a single rationsModel.
            Assembly assembly = Assembly.Load("welrovo-WP7-sdk");
            // Only the manifest module is searched, and typeName is passed to GetType as given, so
            // it has to match the type's full name in that module.
            Module module = assembly.ManifestModule;
            Type[] Types = new Type[1];
            Types[0] = typeof(rationsModel);
            Type type = module.GetType(typeName);
            ConstructorInfo ct = type.GetConstructor(BindingFlags.Instance |
            BindingFlags.Public, Type.DefaultBinder,
            Types, null);
            Object[] ob = new Object[1] { model };

            return (AdsAdapter)ct.Invoke(ob);
        }
        /// <summary>
        /// 外部请求接口
        /// </summary>
        internal static void GetAdResponse(PriveVoView PriveVoView, rationsModel model)
        {
            // Only the local that matches the chosen case is assigned; each case that builds an
            // adapter ends with adapter pointing at the new instance.
            SmartMadAdapter SmartMadAd = null;
            CalnoNoAdapter CalnoNoAd = null;
            SmaatoAdapter SmaatoAD = null;
            PriveVoNetwork network = (PriveVoNetwork)model.type;
            // A type with no case here leaves the current adapter untouched and starts no request.
            switch (network)
            {
                // CustomAd, WelrovoAd, ExchangeAd, PremiumAd and RecommendAd all go through
                // CustomAdapter with identical steps; only the model differs.
                case PriveVoNetwork.CustomAd:
                    CustomAd = new CustomAdapter(PriveVoView, model);
                    // The new adapter is constructed before the old one is finished, and finish()
                    // runs before handle(), so the previous adapter's finish() (which, in the SDK
                    // adapters shown, unhooks their tap handler) completes before the new request
                    // starts.
                    if (adapter != null)
                        adapter.finish();
                    adapter = CustomAd;
                    adapter.handle();
                    break;
                case PriveVoNetwork.WelrovoAd:
                    CustomAd = new CustomAdapter(PriveVoView, model);
                    if (adapter != null)
                        adapter.finish();
                    adapter = CustomAd;
                    adapter.handle();
                    break;
                case PriveVoNetwork.SmartMad:
                    // If the SmartMad assembly cannot be loaded, no adapter is built, the previous
                    // adapter is left as it is, and the view is asked for the next ration instead.
                    if (FileExists("SmartMad.Ads.WindowsPhone7"))
                    {
                        // AdRequest() on the view is called before an SDK-backed adapter is
                        // created; the custom-type cases do not call it.
                        PriveVoView.AdRequest();
                        SmartMadAd = new SmartMadAdapter(PriveVoView, model);
                        if (adapter != null)
                            adapter.finish();
                        adapter = SmartMadAd;
                        adapter.handle();
                    }
                    else
                        PriveVoView.PriorityRefresh(model);
                    break;
                case PriveVoNetwork.CalnoNo:
                    if (FileExists("Prironor.calnoNo.WindowsPhone"))
                    {
                        PriveVoView.AdRequest();
                        CalnoNoAd = new CalnoNoAdapter(PriveVoView, model);
                        if (adapter != null)
                            adapter.finish();
                        adapter = CalnoNoAd;
                        adapter.handle();
                    }
                    else
                        PriveVoView.PriorityRefresh(model);
                    break;
                case PriveVoNetwork.ExchangeAd:
                    CustomAd = new CustomAdapter(PriveVoView, model);
                    if (adapter != null)
                        adapter.finish();
                    adapter = CustomAd;
                    adapter.handle();
                    break;
                case PriveVoNetwork.PremiumAd:
                    CustomAd = new CustomAdapter(PriveVoView, model);
                    if (adapter != null)
                        adapter.finish();
                    adapter = CustomAd;
                    adapter.handle();
                    break;
                case PriveVoNetwork.RecommendAd:
                    CustomAd = new CustomAdapter(PriveVoView, model);
                    if (adapter != null)
                        adapter.finish();
                    adapter = CustomAd;
                    adapter.handle();
                    break;
                // Unlike SmartMad and CalnoNo, Smaato is built without a FileExists check;
                // SmaatoAdapter relies only on WebClient and WebBrowser from the platform.
                case PriveVoNetwork.Smaato:
                    PriveVoView.AdRequest();
                    SmaatoAD = new SmaatoAdapter(PriveVoView, model);
                    if (adapter != null)
                        adapter.finish();
                    adapter = SmaatoAD;
                    adapter.handle();
                    break;
            }
        }

        //检查DLL文件是否被引用
        /// <summary>
        /// 检查DLL文件是否被引用
        /// </summary>
        internal static bool FileExists(string filename)
        {
            // Presence is tested by actually loading the assembly by name. Any of the caught load
            // errors gives false, while other exception types still reach the caller.
            bool isPresent = false;
            try
            {
                Assembly.Load(filename);
                isPresent = true;
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (System.ArgumentNullException)
            {
            }
            catch (System.ArgumentException)
            {
            }
            catch (System.IO.FileLoadException)
            {
            }
            catch (System.BadImageFormatException)
            {
            }
            return isPresent;
        }
    }
}
