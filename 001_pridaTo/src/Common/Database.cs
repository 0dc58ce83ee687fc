/*
 * Keeps per-key hit counters in isolated storage as an XML string whose root DocumentElement holds
 * HitTable rows, one per nid, each with ID, Nid, Aid, Country, Type, ADType, DateTime and four
 * counters. SaveData reads the stored string for a key and sends control to Create when nothing is
 * stored, or to Update otherwise. Both paths build or find the row for ration.nid and push each
 * RequestModel through UpdateRequest, which adds its value to one counter. They then write the
 * whole document back under the same key. The stored text is the only shared state, so each save
 * rewrites the full document.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.ServiceModel.Web;
using pridaTo.Model;
using System.Linq;
using System.Windows.Resources;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace pridaTo.Common
{
    /// <summary>
    /// Holds no fields; the save path runs through static methods, and all data lives in the stored
    /// XML string.
    /// </summary>
    class Database
    {
        /// <summary>
        /// Entry point for saving. key names the storage slot and is also written as the Aid of new
        /// rows, ration supplies nid and type, and requests are applied in array order.
        /// </summary>
        internal static void SaveData(string key, rationsModel ration,RequestModel[] requests)
        {

            // An empty string counts as no stored data, so an emptied slot is rebuilt from scratch
            // by Create instead of being parsed.
            var local = (string)FileHelper.GetIsolatedStorageFile(key);
            if (String.IsNullOrEmpty(local))
                Create(key, ration,requests);
            else
                Update(key, local, ration, requests);
        }

        internal void UpdateData()
        {

        }

        internal void Delete()
        {

        }

        /// <summary>
        /// Parses the stored XML and checks whether a row for ration.nid exists. It then either
        /// appends a fresh row or adds the requests to the existing one, and saves the result.
        /// </summary>
        private static void Update(string key, string xml, rationsModel ration, RequestModel[] requests)
        {
            var doc = XElement.Parse(xml);
            var eles = doc.Elements("HitTable");
            // Every HitTable child must have all eleven elements with parseable text. A missing
            // element gives a null reference, and empty or non-numeric text makes Convert.ToInt32
            // throw. The query only runs when ToList materializes it.
            var rows = from c in eles

                       select new HitTableModel
                       {
                           #region
                           ID = Convert.ToInt32(c.Element("ID").Value),
                           Nid = c.Element("Nid").Value,
                           Aid = c.Element("Aid").Value,
                           Country = c.Element("Country").Value,
                           Type = Convert.ToInt32(c.Element("Type").Value),
                           ADType = Convert.ToInt32(c.Element("ADType").Value),
                           DateTime = System.DateTime.Parse(c.Element("DateTime").Value),
                           Requests = Convert.ToInt32(c.Element("Requests").Value),
                           Impressions = Convert.ToInt32(c.Element("Impressions").Value),
                           Clicks = Convert.ToInt32(c.Element("Clicks").Value),
                           Blanks = Convert.ToInt32(c.Element("Blanks").Value)
                           #endregion
                       };

            var rowList = rows.ToList();

            HitTableModel h = null;

            // h only records whether some row's Nid equals ration.nid. When several match, the
            // last one wins here, but the element that gets edited is looked up again in the XML
            // below.
            foreach (var item in rowList)
            {
                if (item.Nid == ration.nid)
                    h = item;
            }

            // A new row gets the highest existing ID plus one, e.g. IDs 1, 2 and 5 give 6.
            // rowList[0] throws if the document has no rows.
            if (h == null)
            {
                //需要创建新的nid节点
                //获取第一条记录（根据ID倒叙排序），修改其ID，得到新的ID
                rowList = rowList.OrderByDescending(m => m.ID).ToList();
                // New rows start with ADType 1 and all four counters at "0", so UpdateRequest adds
                // to them instead of treating them as empty.
                var xel = new XElement("HitTable");
                var element = new XElement("ID", rowList[0].ID + 1);
                xel.Add(element);
                element = new XElement("Nid", ration.nid);
                xel.Add(element);
                element = new XElement("Aid", key);
                xel.Add(element);
                element = new XElement("Country", PriveVoConfig.tempCountry);
                xel.Add(element);
                element = new XElement("Type", ration.type);
                xel.Add(element);
                element = new XElement("ADType", 1);
                xel.Add(element);
                element = new XElement("DateTime", System.DateTime.Now);
                xel.Add(element);
                element = new XElement("Requests", 0);
                xel.Add(element);
                element = new XElement("Impressions", 0);
                xel.Add(element);
                element = new XElement("Clicks", 0);
                xel.Add(element);
                element = new XElement("Blanks", 0);
                xel.Add(element);

                foreach (var request in requests)
                {
                    xel = UpdateRequest(request, xel);
                }

                // Appending to doc keeps every earlier row; the stored text is only replaced by
                // the write below.
                doc.Add(xel);
                
            }
            else
            { 
                // Edits go to the XElement inside doc, so they are included when doc is serialized
                // below.
                var xel = doc.Elements("HitTable").First(e => e.Element("Nid").Value == ration.nid);
                foreach (var request in requests)
			    {
                xel = UpdateRequest(request, xel);
			    } 
            }
            // XDocument.ToString leaves out the XML declaration, so one is written by hand in
            // front of the serialized tree; GetXMLDocument produces the same shape for new files.
            var str = "<?xml version=\"1.0\" standalone=\"yes\"?>" + new XDocument(new XDeclaration("1.0", "utf-8", "yes"), doc).ToString();
            FileHelper.SetIsolatedStorageFile(key, str);
        }

        /// <summary>
        /// Builds a document with a single HitTable row for ration.nid, with ID 1, applies the
        /// requests to it and stores it under key.
        /// </summary>
        private static void Create(string key, rationsModel ration, RequestModel[] requests)
        {
            // The template lists every field and leaves the counters empty. Element order does not
            // matter, because all reads and writes go by element name.
            string strXML = "<DocumentElement>"
                      + "<HitTable>"
                      + "<ID></ID>"
                      + "<Nid> </Nid>"
                      + "<Aid> </Aid>"
                      + "<Country></Country>"
                      + "<Type></Type>"
                      + "<Impressions></Impressions>"
                      + "<Clicks></Clicks>"
                      + "<Requests></Requests>"
                      + "<Blanks></Blanks>"
                      + "<DateTime></DateTime>"
                      + "<ADType></ADType>"
                      + "</HitTable>"
                      + "</DocumentElement>";
            var doc = XElement.Parse(strXML);
            var xel = doc.Element("HitTable");
            xel.Element("ID").Value = "1";
            xel.Element("Nid").Value = ration.nid;
            xel.Element("Aid").Value = key;
            xel.Element("Country").Value = PriveVoConfig.tempCountry;
            xel.Element("Type").Value = ration.type.ToString();
            xel.Element("ADType").Value = "1";
            // DateTime.Now.ToString uses the current culture's format, and Update reads this text
            // back with DateTime.Parse.
            xel.Element("DateTime").Value = DateTime.Now.ToString();

            foreach (var request in requests)
            {
                xel = UpdateRequest(request, xel);
            }

            // Only the HitTable element is passed on; GetXMLDocument wraps it in a fresh
            // DocumentElement root.
            strXML = GetXMLDocument(xel);

            FileHelper.SetIsolatedStorageFile(key, strXML);
        }

        /// <summary>
        /// Adds r.value to the counter matching r.key and fills any still-empty counters with "0",
        /// so after one call every count is numeric. Unknown keys change no counts but still
        /// refresh DateTime.
        /// </summary>
        private static XElement UpdateRequest(RequestModel r, XElement xel)
        {
            switch (r.key)
            {
                // Example: Requests "3" and r.value 2 give "5". Empty Requests and r.value 4 give
                // "4", and each of the other three counters is set to "0" if it is empty.
                // int.Parse throws on non-numeric text.
                case RequestType.Request:
                    if (String.IsNullOrEmpty(xel.Element("Requests").Value))
                        xel.Element("Requests").Value = r.value.ToString();
                    else
                        xel.Element("Requests").Value = (int.Parse(xel.Element("Requests").Value) + r.value).ToString();

                    if (String.IsNullOrEmpty(xel.Element("Impressions").Value))
                        xel.Element("Impressions").Value = "0";
                    if (String.IsNullOrEmpty(xel.Element("Clicks").Value))
                        xel.Element("Clicks").Value = "0";
                    if (String.IsNullOrEmpty(xel.Element("Blanks").Value))
                        xel.Element("Blanks").Value = "0";
                    break;
                case RequestType.Impression:
                    if (String.IsNullOrEmpty(xel.Element("Requests").Value))
                        xel.Element("Requests").Value = (0).ToString();

                    if (String.IsNullOrEmpty(xel.Element("Impressions").Value))
                        xel.Element("Impressions").Value = r.value.ToString();
                    else
                        xel.Element("Impressions").Value = (int.Parse(xel.Element("Impressions").Value) + r.value).ToString();

                    if (String.IsNullOrEmpty(xel.Element("Clicks").Value))
                        xel.Element("Clicks").Value = "0";
                    if (String.IsNullOrEmpty(xel.Element("Blanks").Value))
                        xel.Element("Blanks").Value = "0";
                    break;
                case RequestType.Click:
                    if (String.IsNullOrEmpty(xel.Element("Requests").Value))
                        xel.Element("Requests").Value = (0).ToString();

                    if (String.IsNullOrEmpty(xel.Element("Impressions").Value))
                        xel.Element("Impressions").Value = "0";

                    if (String.IsNullOrEmpty(xel.Element("Clicks").Value))
                        xel.Element("Clicks").Value = r.value.ToString();
                    else
                        xel.Element("Clicks").Value = (int.Parse(xel.Element("Clicks").Value) + r.value).ToString();

                    if (String.IsNullOrEmpty(xel.Element("Blanks").Value))
                        xel.Element("Blanks").Value = "0";
                    break;
                case RequestType.Blank:
                    if (String.IsNullOrEmpty(xel.Element("Requests").Value))
                        xel.Element("Requests").Value = (0).ToString();

                    if (String.IsNullOrEmpty(xel.Element("Impressions").Value))
                        xel.Element("Impressions").Value = "0";
                    if (String.IsNullOrEmpty(xel.Element("Clicks").Value))
                        xel.Element("Clicks").Value = "0";

                    if (String.IsNullOrEmpty(xel.Element("Blanks").Value))
                        xel.Element("Blanks").Value = r.value.ToString();
                    else
                        xel.Element("Blanks").Value = (int.Parse(xel.Element("Blanks").Value) + r.value).ToString();
                    break;
                default:
                    break;
            }

            // Each call stamps the row with the current time, so DateTime holds the time of the
            // last applied request.
            xel.Element("DateTime").Value = DateTime.Now.ToString();
            return xel;
        }

        /// <summary>
        /// Wraps one row in a new DocumentElement root and returns it as text with a hand-written
        /// XML declaration in front.
        /// </summary>
        private static string GetXMLDocument(XElement xel)
        {
            XDocument xd = new XDocument();
            XElement ele = new XElement("DocumentElement");
            ele.Add(xel);
            xd = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    ele);
            return "<?xml version=\"1.0\" standalone=\"yes\"?>" + xd.ToString();
        }
    }
}
