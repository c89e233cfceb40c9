/*
 * Connects the add-in to a remote model marketplace in both directions. Incoming, it downloads a
 * JSON catalogue, turns each entry into an oFamily whose types and parameters are read from the
 * entry's HTML description, and merges those families into the caller's family list and tree view.
 * Outgoing, it renders a family's types as an HTML table for a listing, uploads files over FTP
 * (optionally through a temporary copy), gets a session token from a login POST, posts the family
 * JSON, and triggers the server import script. Most failures hide the Progress dialog, show a
 * message box, and return an empty string, false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Text;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.IO.Packaging;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Revit.SmartBrowser.XMLDataSellClases;
using RalveDex.Utilities.AppDomainUtils;
using RalveDex.Utilities; 

using Ac.Mui;
using Ac.Gui;
using Ac.Gui.Forms;

namespace RalveDex.Revit.SmartBrowser.CgTraderWeb
{
   /// <summary>
   /// Every member is static, so the class is used only as a set of helpers over the shared server
   /// settings below.
   /// </summary>
   public class Functions
   {
      /// <summary>
      /// Base FTP folder. Upload appends "/" and the file name on the server to it.
      /// </summary>
      static string ftpLink = @"ftp://import.cgtrader.com/revit/";
      static string httpAddress = @"https://www.cgtrader.com/";

      /// <summary>
      /// Login used by both DeployFileToServer overloads when they call Upload.
      /// </summary>
      static string ftpCgUser = "<ftp-user>";
      static string ftpCGPass = "<ftp-password>";

      /// <summary>
      /// Endpoint that RunPhpScript posts to, with no body.
      /// </summary>
      static string uri = @"http://www.cgtrader.com/cron_product_import.php";

      #region --   Custom functions   --


      /// <summary>
      /// Removes invalid characters from the string
      /// </summary>
      /// <param name="name">String for converting</param>
      /// <returns>Converted string</returns>
      public static string PrepareForUrl(string name)
      {
         // result keeps the original name, so if any later step throws, the unchanged input is
         // returned.
         string result = name;
         try
         {
            // The ASCII conversion turns every non-ASCII character into '?', and the next line
            // strips those marks together with literal '?' and '+'.
            name = ConvertStringToAsCII(name);
            name = name.Replace("?", "").Replace("+", "");
            // This removes any non-ASCII characters that remain, for example when the conversion
            // returned an empty string after an exception.
            name = Regex.Replace(name, @"[^\u0000-\u007F]", string.Empty);
            name = name.Replace(" ", "").Replace("/", "").Replace("\\", "").Replace(":", "").Replace(";", "").Replace("{", "").Replace("}", "").Replace("[", "").Replace("|", "").Replace("<", "").Replace(">", "").Replace("?", "").Replace("~", "");
            // URL-encode the result, then drop the '%' signs so that encoded bytes remain only as
            // hex digits. For example, "a&b" becomes "a%26b" and then "a26b".
            name = HttpUtility.UrlEncode(name);
            name = name.Replace("%", "");
            result = name;
         }
         catch
         {
         }
         return result;
      }

      /// <summary>
      /// Returns the first family in list order whose fromWeb flag is set. A null list, an empty
      /// list, or no match gives null.
      /// </summary>
      internal static oFamily GetFamilyFromWeb(List<oFamily> families)
      {
         oFamily result = null;
         if (families != null && families.Count > 0)
         {
            try
            {
               for (int i = 0; i < families.Count; i++)
               {
                  if (families[i].fromWeb)
                  {
                     result = families[i];
                     break;
                  }
               }
            }
            catch
            {
            }
         }

         return result;
      }

      /// <summary>
      /// Has two modes. When updateTree is false, it downloads and parses the catalogue, appends
      /// the web families to families, and builds the web branch of the tree. When updateTree is
      /// true, it only rebuilds the tree from the familiesWeb already held. In either mode, the
      /// node-to-family pairs are copied into treeFamilies.
      /// </summary>
      public static void RetrieveWebFamilies(ref Families familiesWeb, ref Families families, ref TreeNode webFamiliesRoot, TreeConfigurationSettings cofiguration, TreeView treeViewFamilies, ref Dictionary<TreeNode, List<oFamily>> treeFamilies, CheckBox checkBoxShowCgTrader, bool updateTree)
      {
         if (!updateTree)
         {

            // Cleared first, so a failed download or parse leaves no stale web families for a
            // later update call.
            familiesWeb = null;

            string cgTraderFamiliesString = string.Empty;

            cgTraderFamiliesString = Functions.GetCgTradeFamiliesJsonString();
            if (!string.IsNullOrEmpty(cgTraderFamiliesString))
            {
               // FillFamiliesFromJsonString sets familiesWeb to null if any entry fails, so the
               // check below also covers a malformed catalogue.
               Functions.FillFamiliesFromJsonString(ref familiesWeb, cgTraderFamiliesString);
               if (familiesWeb != null && familiesWeb.OFamily != null && familiesWeb.OFamily.Count > 0)
               {

                  // Creates the target list when the caller passed none, so the web families can
                  // always be appended.
                  if (families == null)
                  {
                     families = new Families();
                     families.OFamily = new List<oFamily>();
                  }

                  if (families != null && families.OFamily == null)
                     families.OFamily = new List<oFamily>();

                  families.OFamily.AddRange(familiesWeb.OFamily);

                  // UpdateTreeWithWeb must run before the loop below, because the loop reads the
                  // node map that this call leaves in ConnectionManager._treeFamiliesWeb.
                  webFamiliesRoot = ConnectionManager.UpdateTreeWithWeb(familiesWeb, treeViewFamilies, cofiguration);

                  if (ConnectionManager._treeFamiliesWeb != null && ConnectionManager._treeFamiliesWeb.Count > 0)
                  {
                     foreach (KeyValuePair<TreeNode, List<oFamily>> kv in ConnectionManager._treeFamiliesWeb)
                     {
                        // Dictionary.Add throws if a node is already a key in treeFamilies, so the
                        // caller's map must not already contain these nodes.
                        treeFamilies.Add(kv.Key, kv.Value);
                     }
                  }
               }
               else
               {
                  // With no usable web families, the show checkbox is unchecked and nothing is
                  // added to families or the tree.
                  checkBoxShowCgTrader.Checked = false;
                  return;
               }
            }
            else
            {
               checkBoxShowCgTrader.Checked = false;
               return;
            }
         }
         else
         {
            // Update mode downloads nothing and does not append to families again, so families
            // added on the first load are not duplicated. A null or empty cache leaves the tree
            // untouched.
            if (familiesWeb != null && familiesWeb.OFamily != null && familiesWeb.OFamily.Count > 0)
            {
               webFamiliesRoot = ConnectionManager.UpdateTreeWithWeb(familiesWeb, treeViewFamilies, cofiguration);

               if (ConnectionManager._treeFamiliesWeb != null && ConnectionManager._treeFamiliesWeb.Count > 0)
               {
                  foreach (KeyValuePair<TreeNode, List<oFamily>> kv in ConnectionManager._treeFamiliesWeb)
                  {
                     treeFamilies.Add(kv.Key, kv.Value);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Lays out the types in blocks of three columns. Each block has a header row ("Type" and up
      /// to three type names) followed by one row per parameter name, and each cell holds that
      /// type's value. Returns an empty string when the family has no types.
      /// </summary>
      public static string CreateSalesHTML(oFamily familyForSale, bool useStyle = false)
      {
         if (familyForSale.Types != null && familyForSale.Types.Count > 0)
         {
            HashSet<string> parameterNames = ExtractAllParameterNames(familyForSale);

            StringWriter sw = new StringWriter();
            System.Web.UI.HtmlTextWriter writer = new System.Web.UI.HtmlTextWriter(sw);

            System.Web.UI.HtmlControls.HtmlTable table = new System.Web.UI.HtmlControls.HtmlTable();


            System.Web.UI.HtmlControls.HtmlTableRow tableRow = null;
            System.Web.UI.HtmlControls.HtmlTableCell tableCell = null;

            if (useStyle)
            {
               // Inline styles are applied only when useStyle is set, and the same choice adds
               // left alignment to every cell below.
               table.Attributes["style"] = "font-size : 8.25pt; font-family: Sans-Serif; border-spacing: 0; border-collapse: collapse; ";
               table.CellPadding = 3;
            }


            tableRow = new System.Web.UI.HtmlControls.HtmlTableRow();
            // Column 0 holds the labels, so each block shows columnsCount - 1 = 3 types.
            int columsCount = 4;

            // Number of blocks. For example, 7 types give ceil(7 / 3) = 3 blocks, and the last
            // block holds one type followed by two blank columns.
            int partitions = (int)Math.Ceiling((double)familyForSale.Types.Count / (columsCount - 1));
            int typesUsed = 0;

            for (int j = 0; j < partitions; j++)
            {
               // initialCount is the index of this block's first type, so column i shows type
               // initialCount + i - 1. typesUsed advances only when a type name is written.
               int initialCount = typesUsed;
               tableRow = new System.Web.UI.HtmlControls.HtmlTableRow();
               if (useStyle)
               {
                  tableRow.Attributes["style"] = "font-size : 8.25pt; font-family: Sans-Serif; background-color:#cecece;";
               }
               for (int i = 0; i < columsCount; i++)
               {
                  if (i == 0)
                  {
                     tableCell = new System.Web.UI.HtmlControls.HtmlTableCell("th");
                     tableCell.InnerText = "Type";
                     if (useStyle)
                     {
                        tableCell.Align = "left";
                     }
                     tableRow.Cells.Add(tableCell);
                  }
                  else if ((initialCount + (i - 1)) < familyForSale.Types.Count)
                  {
                     tableCell = new System.Web.UI.HtmlControls.HtmlTableCell("th");
                     tableCell.InnerText = familyForSale.Types[(initialCount + (i - 1))].TypeName;
                     if (useStyle)
                     {
                        tableCell.Align = "left";
                     }
                     tableRow.Cells.Add(tableCell);
                     typesUsed++;
                  }
                  else
                  {
                     tableCell = new System.Web.UI.HtmlControls.HtmlTableCell("th");
                     tableCell.InnerText = " ";
                     if (useStyle)
                     {
                        tableCell.Align = "left";
                     }
                     tableRow.Cells.Add(tableCell);
                  }

               }

               table.Rows.Add(tableRow);

               // Every block lists every parameter name of the whole family, even names its own
               // types lack, and those cells stay blank.
               for (int r = 0; r < parameterNames.Count; r++)
               {
                  tableRow = new System.Web.UI.HtmlControls.HtmlTableRow();

                  for (int i = 0; i < columsCount; i++)
                  {
                     if (i == 0)
                     {
                        tableCell = new System.Web.UI.HtmlControls.HtmlTableCell("th");
                        // ElementAt walks the set in the order ExtractAllParameterNames filled it,
                        // so the label rows follow that sorted order.
                        tableCell.InnerText = parameterNames.ElementAt(r);
                        if (useStyle)
                        {
                           tableCell.Align = "left";
                        }
                        tableRow.Cells.Add(tableCell);
                     }
                     else if ((initialCount + (i - 1)) < familyForSale.Types.Count)
                     {
                        tableCell = new System.Web.UI.HtmlControls.HtmlTableCell();
                        tableCell.InnerText = " ";

                        for (int p = 0; p < familyForSale.Types[(initialCount + (i - 1))].Parameters.Count; p++)
                        {
                           // Names are matched case-insensitively. If a type holds the same name
                           // more than once, the last match wins.
                           if (familyForSale.Types[(initialCount + (i - 1))].Parameters[p].ParameterName.ToLower().Equals(parameterNames.ElementAt(r).ToLower()))
                           {
                              tableCell.InnerText = familyForSale.Types[(initialCount + (i - 1))].Parameters[p].ParameterValue;
                           }
                        }

                        if (useStyle)
                        {
                           tableCell.Align = "left";
                        }
                        tableRow.Cells.Add(tableCell);
                     }
                     else
                     {
                        tableCell = new System.Web.UI.HtmlControls.HtmlTableCell();
                        tableCell.InnerText = " ";
                        if (useStyle)
                        {
                           tableCell.Align = "left";
                        }
                        tableRow.Cells.Add(tableCell);
                     }

                  }

                  table.Rows.Add(tableRow);
               }

            }


            table.RenderControl(writer);
            writer.Close();
            sw.Close();

            // InnerText is HTML-encoded when rendered. Decoding reverses that, so the returned
            // markup carries parameter text as raw characters, not as entities.
            return HttpUtility.HtmlDecode(sw.ToString());
         }
         else
         {
            return string.Empty;
         }
      }

      /// <summary>
      /// Collects the distinct parameter names of all types. The comparison is case-sensitive, so
      /// "Width" and "width" both stay, although CreateSalesHTML matches values ignoring case.
      /// Types and their Parameters lists must not be null.
      /// </summary>
      public static HashSet<string> ExtractAllParameterNames(oFamily familyForSale)
      {
         HashSet<string> names = new HashSet<string>();
         for (int i = 0; i < familyForSale.Types.Count; i++)
         {
            for (int r = 0; r < familyForSale.Types[i].Parameters.Count; r++)
            {
               if (!names.Contains(familyForSale.Types[i].Parameters[r].ParameterName))
               {
                  names.Add(familyForSale.Types[i].Parameters[r].ParameterName);
               }
            }
         }

         // Sorts with the default string comparer and puts the names back into the cleared set in
         // that order for the callers that enumerate it.
         List<string> tempNames = names.OrderBy(kv => kv).ToList();

         names.Clear();

         foreach (string temp in tempNames)
         {
            names.Add(temp);
         }

         return names;
      }

      /// <summary>
      /// Parses with double.TryParse under the current culture, so the decimal and group separators
      /// follow that culture. A null or unparsable string gives false.
      /// </summary>
      public static bool IsNumber(string number)
      {
         string numberString = number;

         numberString.Replace(',', '.');

         double dbl = 0;

         if (double.TryParse(numberString, out dbl))
         {
            return true;
         }

         return false;

      }

      /// <summary>
      /// Uploads a file to the FTP server
      /// </summary>
      /// <param name="fileName">File name without path. I.e. "test.txt" </param>
      /// <param name="filePath">Local full file path</param>
      /// <param name="copyFileFirst">True to upload a temporary copy of the file</param>
      /// <returns>Success</returns>
      public static bool DeployFileToServer(string fileName, string filePath, bool copyFileFirst = false)
      {
         // A missing local file returns false without a message.
         if (System.IO.File.Exists(filePath))
         {
            try
            {
               string usedFilePath = filePath;
               bool copied = false;

               // If copyFileFirst is set and the copy succeeds, usedFilePath points to the
               // temporary copy. Otherwise it stays the original path, and the original file is
               // uploaded.
               Functions.CopyFile(fileName, filePath, copyFileFirst,ref usedFilePath, ref copied);
               

               // The server-side name is always fileName, whichever local path is read.
               Upload(Functions.ftpLink, Functions.ftpCgUser, Functions.ftpCGPass, usedFilePath, fileName);
               
               // Deletes the file only when this call made the copy, so the caller's original file
               // is never removed.
               if (copyFileFirst && copied && System.IO.File.Exists(usedFilePath))
               {
                  InputOutputUtilities.DeleteFile(usedFilePath);
               }

               return true;
                  
               
            }
            catch (Exception ex)
            {
               // Progress is closed before the error box is shown. The exception is consumed and
               // the caller only sees false.
               if (Progress.IsShown)
               {
                  Progress.Hide();
               }
               MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
               return false;

            }
         }
         return false;
      }


      /// <summary>
      /// Uploads the files of the given families to the FTP server
      /// </summary>
      /// <param name="familiesForDeploy">Files to upload</param>
      /// <returns>Success</returns>
      public static bool DeployFileToServer(List<FamiliesForSalesDictionary> familiesForDeploy)
      {
         // Files that do not exist are skipped silently. The first exception stops the loop and
         // returns false, but files already uploaded stay on the server. An empty list returns
         // true.
         foreach(FamiliesForSalesDictionary item in familiesForDeploy)
         { 
            if (System.IO.File.Exists(item.filePath))
            {
               if (Progress.IsShown)
               {
                  // The progress comment names each file before its upload starts.
                  Progress.SetComment(Localization.GetString("messageUploadingFile") + item.fileName);
               }

               try
               {
                  string usedFilePath = item.filePath;
                  bool copied = false;

                  // Each item carries its own copy flag, so copying is decided per file.
                  Functions.CopyFile(item.fileName, item.filePath, item.copy, ref usedFilePath, ref copied);

                  if (System.IO.File.Exists(usedFilePath))
                  {
                     Upload(Functions.ftpLink, Functions.ftpCgUser, Functions.ftpCGPass, usedFilePath, item.fileName);
                     // Only temporary copies made here are removed after their upload.
                     if (item.copy && copied && System.IO.File.Exists(usedFilePath))
                     {
                        InputOutputUtilities.DeleteFile(usedFilePath);
                     }
                     if (Progress.IsShown)
                     {
                        Progress.SetComment("Uploaded : " + item.fileName);
                     }
                  }
               }
               catch (Exception ex)
               {
                  if (Progress.IsShown)
                  {
                     Progress.Hide();
                  }

                  MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                  return false;

               }
            }
         }

         return true;
      }

      /// <summary>
      /// WebClient chooses FTP from the scheme of the target URI. The remote path is the server
      /// folder, "/" and the name on the server, and the local file is sent as is.
      /// </summary>
      private static void Upload(string ftpServer, string userName, string password,string filename, string fileNameOnServer)
      {
         using (WebClient client = new WebClient())
         {
            client.Credentials = new NetworkCredential(userName, password);
            client.UploadFile(ftpServer + "/" + fileNameOnServer, filename);
         }
      }

      /// <summary>
      /// Posts dataString with UTF-8 encoding and returns the response body as text. Any error
      /// propagates to the caller.
      /// </summary>
      private static string UploadData(string url, byte[] data, string dataString)
      {
         string responseResult = string.Empty;
         using (WebClient client = new WebClient())
         {
            client.Encoding = new UTF8Encoding();

            responseResult = client.UploadString(url, dataString);
         }

         return responseResult;
      }

      /// <summary>
      /// When copyFileFirst is set, copies the file to a new path under the application data area.
      /// originalFilePath and copied are changed only when the copy succeeds. When copyFileFirst is
      /// false, neither ref argument is touched.
      /// </summary>
      public static void CopyFile(string fileName, string filePath, bool copyFileFirst, ref string originalFilePath, ref bool copied)
      {

         if (copyFileFirst)
         {
            // The FileExistsAction.Add option is passed so that GetFileName returns a path for
            // this file name that the copy below can use.
            string newFilePath = ApplicationData.GetFileName(fileName, ApplicationData.FileExistsAction.Add);
            string extention = string.Empty;

            if ((fileName.Length - 1 - 4) > 0)
            {
               try
               {
                  string[] splits = fileName.Split('.');
                  if (splits != null && splits.Length > 0)
                  {
                     extention = splits.Last();
                     if (!extention.StartsWith("."))
                        extention = string.Empty;
                  }
               }
               catch { }

            }

            if(newFilePath.Length > 254 && !string.IsNullOrEmpty(extention))
            {
               newFilePath = ApplicationData.GetFileName(Functions.GetTimestampWithMiliseconds(DateTime.Now) + "." + extention, ApplicationData.FileExistsAction.Add);
            }


            try
            {
               // Overwrite is enabled, so an existing file at the target path is replaced.
               File.Copy(filePath, newFilePath, true);
               originalFilePath = newFilePath;
               copied = true;
            }
            catch (Exception ex)
            {
               // A failed copy is swallowed. The ref path is left unchanged, so the caller falls
               // back to uploading the original file.
               copied = false;
            }
         }

      }

      /// <summary>
      /// Posts the family JSON as a form with fields cl=cg_revit_import and json. It reads the
      /// first property of the JSON reply: product_link returns its value, and any other name is
      /// shown to the user and gives an empty string.
      /// </summary>
      public static string SentFamilyJson(string familyJson, string token)
      {
         try
         {
            string address = httpAddress;
            string responseFromServer = string.Empty;

            // The JSON is URL-encoded before being placed in the form body, so characters such as
            // '&' and '=' inside it cannot split the fields.
            familyJson = HttpUtility.UrlEncode(familyJson);

            familyJson = "cl=cg_revit_import" + "&json=" + familyJson;

            byte[] bufferString = new UTF8Encoding().GetBytes(familyJson);

            // Every call blocks for one second before the request is built.
            Thread.Sleep(1000);

            HttpWebRequest requestSentJson = (HttpWebRequest)WebRequest.Create(address);

            requestSentJson.Method = "POST";


            requestSentJson.ContentType = "application/x-www-form-urlencoded";

            requestSentJson.KeepAlive = false;

            // ContentLength is the UTF-8 byte count of the form body, which must be set before the
            // request stream is opened.
            requestSentJson.ContentLength = bufferString.Length;

            using (Stream stream = requestSentJson.GetRequestStream())
            {
               stream.Write(bufferString, 0, bufferString.Length);
            }

            using (HttpWebResponse response = (HttpWebResponse)requestSentJson.GetResponse())
            {
               using (Stream responseStream = response.GetResponseStream())
               {
                  using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8))
                  {
                     responseFromServer = reader.ReadToEnd();
                  }
               }
            }

            // An empty reply deserializes to null. A reply that is not a JSON object makes the
            // JObject cast throw, which the catch reports.
            object deserializedResponse = JsonConvert.DeserializeObject(responseFromServer);

            if (deserializedResponse != null)
            {
               //product added - > success array
               JProperty deserializedElement = (JProperty)((JObject)deserializedResponse).First;
               // Only the first property is inspected. For example, {"product_link":"..."} returns
               // the link, and {"errors":["Title missing"]} shows "Title missing" with brackets
               // and quotes removed.
               if (deserializedElement.Name.ToLower().Trim().Equals("product_link"))
               {
                  return deserializedElement.Value.ToString();
               }
               //error array
               else
               {
                  if (Progress.IsShown)
                  {
                     Progress.Hide();
                  }
                  MessageBox.Show(deserializedElement.Value.ToString().Replace("[", "").Replace("]", "").Replace("\"", ""), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                  return string.Empty;
               }

            }
            else
            {
               if (Progress.IsShown)
               {
                  Progress.Hide();
               }
               MessageBox.Show(Localization.GetString("messageFailedToUpladProduct"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
               return string.Empty;
            }

         }
         catch(Exception ex)
         {
            if (Progress.IsShown)
            {
               Progress.Hide();
            }
            MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return string.Empty;
         }
      }

      /// <summary>
      /// Sends a GET to the base address with cl=cg_revit_json and returns the whole body decoded
      /// as UTF-8. Any failure hides Progress, shows a connection message and returns an empty
      /// string, which RetrieveWebFamilies treats as no data.
      /// </summary>
      public static string GetCgTradeFamiliesJsonString()
      {
         try
         {

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpAddress + "?cl=cg_revit_json");

            request.Method = "GET";

            request.ContentType = "text/html";

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream dataStream = response.GetResponseStream();
            Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
            StreamReader responseStreamReader = new StreamReader(dataStream, enc);
            string resultString = responseStreamReader.ReadToEnd();
            responseStreamReader.Close();
            response.Close();

            return resultString;


         }
         catch (Exception ex)
         {
            if (Progress.IsShown)
            {
               Progress.Hide(true);
            }
            MessageBox.Show(Localization.GetString("messageConnectionFailToCgTrader"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return string.Empty;
         }
      }

      /// <summary>
      /// Expects a top-level JSON object whose property values each describe one product; the
      /// property keys themselves are not used. Optional fields are read inside their own try
      /// blocks, where a missing key yields null and ToString throws, so that field keeps its
      /// default value.
      /// </summary>
      public static void FillFamiliesFromJsonString(ref Families familiesWeb, string cgTraderFamiliesString)
      {
         try
         {
            familiesWeb = new Families();
            familiesWeb.OFamily = new List<oFamily>();

            JObject jsonObject = (JObject)JsonConvert.DeserializeObject(cgTraderFamiliesString);

            foreach (KeyValuePair<string, JToken> a in jsonObject)
            {
               oFamily ofam = new oFamily();

               ofam.fromWeb = true;


               try
               {
                  // The category is the first entry of the categories array. If it is missing, the
                  // fallback below uses the localized undefined caption.
                  ofam.oCategory = a.Value["categories"][0].ToString();
               }
               catch { }

               if (string.IsNullOrEmpty(ofam.oCategory))
                  ofam.oCategory = Localization.GetString("globalCaptionUndifiend");

               try
               {
                  ofam.oFamilyName = a.Value["title"].ToString();
               }
               catch { }

               try
               {
                  ofam.oPathPng = a.Value["thumb"].ToString();
               }
               catch { }

               // Every web family is placed under the same folder and parent folder name, which is
               // how the tree groups them.
               ofam.oFolderName = "cgtrader.com";
               ofam.oFolderParentName = "cgtrader.com";

               try
               {
                  ofam.oHostType = a.Value["host_type"].ToString();
               }
               catch { }

               try
               {
                  // The manufacturer is set only when present and non-empty, so a blank value
                  // leaves the field at its default.
                  if (a.Value["manufacturer"] != null && !string.IsNullOrEmpty(a.Value["manufacturer"].ToString()))
                  {
                     ofam.oManufacturer = a.Value["manufacturer"].ToString();
                  }
               }
               catch { }

               try
               {
                  if (a.Value["trusted"] != null)
                  {
                     ofam.oUserStatus = a.Value["trusted"].ToString();
                  }
               }
               catch { }

               try
               {
                  ofam.oUserName = a.Value["username"].ToString();
               }
               catch { }

               try
               {
                  // Unlike the other optional fields, a missing version is set explicitly to an
                  // empty string.
                  ofam.oVersion = a.Value["version"].ToString();
               }
               catch { ofam.oVersion = string.Empty; }

               try
               {
                  ofam.oUserProfileUrl = a.Value["profile_url"].ToString();
               }
               catch { }

               try
               {
                  ofam.oUserProductsUrl = a.Value["products_url"].ToString();
               }
               catch { }

               if (string.IsNullOrEmpty(ofam.oHostType))
                  ofam.oHostType = Localization.GetString("globalCaptionUndifiend");

               // url and price are read without their own try blocks. If either is missing, the
               // outer catch runs and the whole result is discarded, including entries already
               // parsed.
               ofam.WEBID = a.Value["url"].ToString();

               double price = 0;

               string priceString = a.Value["price"].ToString();

               // When the current culture groups digits with a comma, the commas are removed
               // first. For example, "1,250" becomes "1250".
               if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
               {
                  priceString = priceString.Replace(",", "");
               }

               // A parsed price is rounded to whole units with Math.Round's default rounding to
               // even: 12.6 gives 13 and 12.5 gives 12. Text that does not parse leaves the price
               // at 0.
               if (double.TryParse(priceString, out price))
               {
                  price = Math.Round(price, 0);
               }

               ofam.oPrice = price;

               ofam.DWFXFiles = new List<string>();
               // Each item in the previews array is stored as a string in DWFXFiles. If the key is
               // absent, the list stays empty.
               if (a.Value["previews"] != null)
               {
                  if (a.Value["previews"].Count() > 0)
                  {
                     foreach (var item in a.Value["previews"])
                     {

                        string oDWFXFile = (string)item;
                        ofam.DWFXFiles.Add(oDWFXFile);
                     }
                  }

               }

               ofam.oUnitType = Localization.GetString("globalCaptionUndifiend");






               string tableDescription = string.Empty;

               if (a.Value["description"] != null)
               {
                  tableDescription = a.Value["description"].ToString();

                  if (!string.IsNullOrEmpty(tableDescription))
                  {
                     // The extra description is taken only when the text contains one of three
                     // closing-table markers followed by line breaks.
                     if (tableDescription.Contains("</table><br /><br />") || tableDescription.Contains("</table></br><br />") || tableDescription.Contains("</table><p><br /><br />"))
                     {

                        try
                        {
                           int index = 0;

                           // The markers are checked in this order. The text is cut at the last
                           // occurrence of the first marker found.
                           if (tableDescription.Contains("</table><br /><br />"))
                           {
                              index = tableDescription.LastIndexOf("</table><br /><br />");
                           }
                           else if (tableDescription.Contains("</table></br><br />"))
                           {
                              index = tableDescription.LastIndexOf("</table></br><br />");
                           }
                           else if (tableDescription.Contains("</table><p><br /><br />"))
                           {
                              index = tableDescription.LastIndexOf("</table><p><br /><br />");
                           }

                           // The substring starts at the marker itself, and the tag removal below
                           // strips it. Escaped tags become spaces and real tags are removed.
                           string desctiptionInTable = tableDescription.Substring(index);

                           desctiptionInTable = Regex.Replace(desctiptionInTable, @"(&lt;[^>]+&gt;)", " ");
                           desctiptionInTable = Regex.Replace(desctiptionInTable, @"(<[^>]+>)", string.Empty);

                           // The text is kept only if it has more than one non-space character and
                           // is not just "&nbsp;".
                           if (desctiptionInTable != null && desctiptionInTable.Replace(" ", "").Trim().Length > 1 && !desctiptionInTable.Trim().Equals("&nbsp;"))
                           {
                              ofam.oAdditionalDesc = desctiptionInTable;
                           }
                        }
                        catch
                        {
                        }
                     }
                  }
               }



               ofam.Types = new List<oType>();

               // The test looks for the exact strings "<table>", "</table>" and "<tr>". A table
               // whose opening tag has attributes does not match, so the whole description becomes
               // a single type.
               if ((!tableDescription.Contains("<table>")) || (!tableDescription.Contains("</table>")) || (!tableDescription.Contains("<tr>")))
               {

                  // A description that is exactly one empty paragraph is treated as no
                  // description.
                  if (tableDescription.Equals("<p>&nbsp;</p>"))
                  {
                     tableDescription = string.Empty;
                  }

                  // The single fallback type is named after the family. Its only parameter is the
                  // description with tags removed.
                  oType otype = new oType();
                  otype.TypeName = ofam.oFamilyName;

                  otype.Parameters = new List<ParameterData>();

                  string desctiptionInTable = Regex.Replace(tableDescription, @"(&lt;[^>]+&gt;)", " ");
                  desctiptionInTable = Regex.Replace(desctiptionInTable, @"(<[^>]+>)", string.Empty);

                  otype.Parameters.Add(new ParameterData(Localization.GetString("globalCaptionDescription"), desctiptionInTable, true, false));




                  ofam.Types.Add(otype);


               }
               else
               {
                  try
                  {
                     // If table parsing fails, the family is still added but with no types, and
                     // CreateSalesHTML then returns an empty string for it.
                     List<oType> otytpes = RetrieveTypesFromHtmlTable(tableDescription);
                     ofam.Types = otytpes;
                  }
                  catch
                  {
                     ofam.Types = new List<oType>();
                  }
               }
               familiesWeb.OFamily.Add(ofam);
            }
         }
         catch
         {
            // Any failure outside the per-field guards, including a reply that is not a JSON
            // object, sets familiesWeb to null. Callers treat that as no web families.
            if (familiesWeb != null)
            {
               familiesWeb = null;
            }
         }


      }

      /// <summary>
      /// Posts the credentials as JSON in the same form layout as SentFamilyJson. A first property
      /// named session_token returns the token. Any other first property is shown and increments
      /// countWrongUser. Exceptions are shown without incrementing the counter, and the method
      /// returns an empty string in both failure cases.
      /// </summary>
      public static string GetTokenForUpload(string username, string password, ref int countWrongUser)
      {
         string result = string.Empty;
         try
         {
            UserCredentials credentials = new UserCredentials(username, password);

            string uploadJson = JsonConvert.SerializeObject(credentials);

            string requestBody = "cl=cg_revit_import" + "&json=" + HttpUtility.UrlEncode(uploadJson);

            byte[] bufferString = new UTF8Encoding().GetBytes(requestBody);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpAddress);

            request.Method = "POST";

            request.ContentType = "application/x-www-form-urlencoded";

            request.ContentLength = bufferString.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
               requestStream.Write(bufferString, 0, bufferString.Length);
            }

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream dataStream = response.GetResponseStream();
            Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
            StreamReader responseStreamReader = new StreamReader(dataStream, enc);
            // Only the first line of the body is read. A reply spread over several lines fails to
            // deserialize and ends in the catch.
            string resultString = responseStreamReader.ReadLine();
            responseStreamReader.Close();
            response.Close();

            object deserializedResponse = JsonConvert.DeserializeObject(resultString);
            JProperty deserializedElement = (JProperty)((JObject)deserializedResponse).First;
            if (deserializedElement.Name.ToLower().Trim().Equals("session_token"))
            {
               return deserializedElement.Value.ToString();
            }
            //error array
            else if (deserializedElement.Name.ToLower().Trim().Equals("errors"))
            {
               MessageBox.Show(deserializedElement.Value.ToString().Replace("[", "").Replace("]", "").Replace("\"", ""), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
               countWrongUser++;
               return string.Empty;
            }
            //error array
            else
            {
               MessageBox.Show(deserializedElement.Value.ToString().Replace("[", "").Replace("]", "").Replace("\"", ""), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
               countWrongUser++;
               return string.Empty;
            }

         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
         return result;
      }

      /// <summary>
      /// Encodes the text as UTF-16 bytes and converts them to ASCII. Characters outside ASCII
      /// become '?' through the default replacement fallback, so "Café" gives "Caf?". A null input
      /// makes GetBytes throw, and an empty string is returned.
      /// </summary>
      public static string ConvertStringToAsCII(string stringToConvert)
      {
         try
         {
            string inputString = stringToConvert;
            Encoding asciiEncoding = Encoding.ASCII;
            Encoding unicodeEncoding = Encoding.Unicode;

            byte[] unicodeBytes = unicodeEncoding.GetBytes(inputString);

            byte[] asciiBytes = Encoding.Convert(unicodeEncoding, asciiEncoding, unicodeBytes);

            char[] asciiChars = new char[asciiEncoding.GetCharCount(asciiBytes, 0, asciiBytes.Length)];

            asciiEncoding.GetChars(asciiBytes, 0, asciiBytes.Length, asciiChars, 0);

            string asciiString = new string(asciiChars);

            return asciiString;
         }
         catch
         {
            return string.Empty;
         }
      }


      /// <summary>
      /// Parses the description HTML with a hidden WinForms WebBrowser. Each table starts at a row
      /// whose markup contains a Type header cell. The header row's cells after the first become
      /// type names, and each later row gives one parameter per type. WebBrowser needs an STA
      /// thread with a message loop, which DoEvents pumps here.
      /// </summary>
      private static List<oType> RetrieveTypesFromHtmlTable(string familyDescription)
      {
         List<oType> otypes = new List<oType>();

         WebBrowser tempWebBrowser = new WebBrowser();

         // Assigning DocumentText loads the document asynchronously, so the loop below waits until
         // ReadyState reaches Complete before the DOM is read.
         tempWebBrowser.DocumentText = familyDescription;

         do
         {
            System.Windows.Forms.Application.DoEvents();
         } while (tempWebBrowser.ReadyState != WebBrowserReadyState.Complete);


         System.Windows.Forms.HtmlDocument doc = tempWebBrowser.Document;


         List<string> rows = new List<string>();

         // Collects the inner markup of every row in the document, in document order, across all
         // tables.
         foreach (System.Windows.Forms.HtmlElement row in doc.GetElementsByTagName("tr"))
         {
            rows.Add(row.InnerHtml);
         }

         tempWebBrowser.Dispose();



         List<List<string>> allTables = new List<List<string>>();
         List<int> tableRowIndex = new List<int>();


         // The lower-casing also covers markup returned with upper-case tags. For example, header
         // rows at indexes 0 and 5 of 10 rows give tables made of rows 0–4 and rows 5–9. Rows
         // before the first header are ignored.
         for (int i = 0; i < rows.Count; i++)
         {
            if (rows[i].ToLower().Contains("<th>type</th>"))
            {
               tableRowIndex.Add(i);
            }
         }

         for (int r = 0; r < tableRowIndex.Count; r++)
         {
            List<string> temptableRows = new List<string>();
            for (int i = 0; i < rows.Count; i++)
            {
               if (r != tableRowIndex.Count - 1)
               {
                  if (i >= tableRowIndex[r] && i < tableRowIndex[r + 1])
                  {
                     temptableRows.Add(rows[i]);
                  }
               }
               else
               {
                  if (i >= tableRowIndex[r])
                  {
                     temptableRows.Add(rows[i]);
                  }
               }
            }
            allTables.Add(temptableRows);
         }


         List<List<List<string>>> allArrayTables = new List<List<List<string>>>();

         for (int r = 0; r < allTables.Count; r++)
         {
            List<List<string>> rowsTable = new List<List<string>>();

            for (int i = 0; i < allTables[r].Count; i++)
            {
               List<string> cellsRowArray = new List<string>(4);
               // Line breaks and tabs are removed, every tag becomes a "~~~" marker, and the text
               // is split on it. Empty pieces and "&nbsp;" are dropped, so
               // "<th>Type</th><th>A</th>" gives ["Type", "A"]. An empty cell leaves no entry, so
               // later values in that row move one column left.
               string temp = allTables[r][i].Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);
               string[] tableCellsOld = Regex.Replace(temp, @"(<[^>]+>)", "~~~").Split(new string[] { "~~~" }, StringSplitOptions.None);
               for (int y = 0; y < tableCellsOld.Length; y++)
               {
                  if (!string.IsNullOrEmpty(tableCellsOld[y]) && !tableCellsOld[y].Trim().Equals("&nbsp;"))
                  {
                     cellsRowArray.Add(tableCellsOld[y]);
                  }
               }
               rowsTable.Add(cellsRowArray);
            }

            allArrayTables.Add(rowsTable);
         }


         int columns = 0;

         for (int t = 0; t < allArrayTables.Count; t++)
         {
            // The header row's cell count fixes the columns. Column 0 holds the row labels, and
            // each column from 1 on becomes one type.
            columns = allArrayTables[t][0].Count;

            for (int i = 1; i < columns; i++)
            {
               oType otype = new oType();

               otype.TypeName = allArrayTables[t][0][i];

               otype.Parameters = new List<ParameterData>();

               for (int r = 1; r < allArrayTables[t].Count; r++)
               {
                  int rowColumns = allArrayTables[t][r].Count;

                  // A row with too few cells adds no parameter for this type, so types can end up
                  // with different numbers of parameters.
                  if (i < rowColumns)
                  {
                     ParameterData oparam = new ParameterData(allArrayTables[t][r][0], allArrayTables[t][r][i], true, false);
                     otype.Parameters.Add(oparam);
                  }
               }
               otypes.Add(otype);
            }
         }

         return otypes;
      }

      /// <summary>
      /// Fourteen digits of date and time followed by six fractional-second digits, 20 characters
      /// in total with no separators, which CopyFile uses as a file name.
      /// </summary>
      public static string GetTimestampWithMiliseconds(DateTime value)
      {
         return value.ToString("yyyyMMddHHmmssffffff");
      }
      public static string GetTimestampForDay(DateTime value)
      {
         return value.ToString("yyyy-MM-dd");
      }
      public static string GetTimestampWithHoursAndSeconds(DateTime value)
      {
         // In a custom format, ':' is replaced by the current culture's time separator, so the
         // output can differ between cultures.
         return value.ToString("yyyy-MM-dd HH:mm:ss");
      }
      public static string GetTimestampWithHoursAndMinutes(DateTime value, bool useMinusForAll = false)
      {
         if (!useMinusForAll)
            return value.ToString("yyyy-MM-dd HH:mm");
         else
            return value.ToString("yyyy-MM-dd-HH-mm");
      }
      /// <summary>
      /// With useMinusForAll false, this gives the same text as GetTimestampWithHoursAndSeconds.
      /// With it true, every separator is a hyphen.
      /// </summary>
      public static string GetTimestampWithHoursAndMinutesS(DateTime value, bool useMinusForAll = false)
      {
         if (!useMinusForAll)
            return value.ToString("yyyy-MM-dd HH:mm:ss");
         else
            return value.ToString("yyyy-MM-dd-HH-mm-ss");
      }

      /// <summary>
      /// Uses binary steps of 1024 and the "##.##" format, so trailing zeros are dropped: 1536
      /// bytes gives "1.5 KB". The "0 kb" default is returned only when reading the file fails, for
      /// example when it does not exist.
      /// </summary>
      public static string GetFileSizeFile(string filePath)
      {
         string result = "0 kb";

         try
         {
            FileInfo fileItem = new FileInfo(filePath);
            long fileSize = fileItem.Length;


            if (fileSize >= (1024 * 1024 * 1024))
            {
               result = string.Format("{0:##.##}", fileSize / (double)(1024 * 1024 * 1024)) + " GB";
            }
            else if (fileSize >= (1024 * 1024))
            {
               result = string.Format("{0:##.##}", fileSize / (double)(1024 * 1024)) + " MB";
            }
            else
            {
               result = string.Format("{0:##.##}", fileSize / (double)(1024)) + " KB";
            }
         }
         catch
         {
         }

         return result;
      }

      /// <summary>
      /// Same scale and format as the path overload, but for a byte count the caller already has.
      /// Counts below 1 MB, negative ones included, fall into the KB branch.
      /// </summary>
      public static string GetFileSizeFile(Int64 byteCount)
      {
         string result = "0 kb";

         try
         {

            if (byteCount >= (1024 * 1024 * 1024))
            {
               result = string.Format("{0:##.##}", byteCount / (double)(1024 * 1024 * 1024)) + " GB";
            }
            else if (byteCount >= (1024 * 1024))
            {
               result = string.Format("{0:##.##}", byteCount / (double)(1024 * 1024)) + " MB";
            }
            else
            {
               result = string.Format("{0:##.##}", byteCount / (double)(1024)) + " KB";
            }
         }
         catch
         {
         }

         return result;
      }



      /// <summary>
      /// Returns 0 for a missing file or an unreadable one, which callers cannot tell apart from an
      /// empty file.
      /// </summary>
      public static Int64 GetFileByteCount(string filePath)
      {
         try
         {
            if (System.IO.File.Exists(filePath))
            {
               FileInfo fileItem = new FileInfo(filePath);
               Int64 fileSize = fileItem.Length;

               return fileSize;

            }
            else
            {
               return 0;
            }
         }
         catch
         {
            return 0;
         }
      }

      /// <summary>
      /// Posts with no body to the import endpoint. A 200 or 202 status shows the uploaded message,
      /// and any other success status shows nothing.
      /// </summary>
      public static void RunPhpScript()
      {
         try
         {
            // Create a request using a URL that can receive a post. 
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);

            request.Method = "POST";


            // GetResponse throws WebException for error statuses, so those reach the catch and
            // show the failure message with the exception text.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
               Stream stream = response.GetResponseStream();

               if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK)
               {
                  MessageBox.Show(Localization.GetString("messageFileUploaded"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
               }

               response.Close();
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show(Localization.GetString("messageFileUploadFail") + "\n" + ex.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);

         }
      }


      /// <summary>
      /// Opens the zip as an OPC package, creating it if needed, and stores the file at the package
      /// root under its own file name.
      /// </summary>
      public static void AddToZipFile(string zipFilename, string filenameToAdd)
      {
         using (Package i_Package = System.IO.Packaging.Package.Open(zipFilename, FileMode.OpenOrCreate))
         {
            string destFilename = ".\\" + Path.GetFileName(filenameToAdd);
            Uri uri = PackUriHelper.CreatePartUri(new Uri(destFilename, UriKind.Relative));
            // Deleting an existing part with the same name first lets re-adding a file replace its
            // content instead of failing.
            if (i_Package.PartExists(uri))
            {
               i_Package.DeletePart(uri);
            }
            // The part is created with an empty content type and normal compression.
            PackagePart i_PackagePart = i_Package.CreatePart(uri, "", System.IO.Packaging.CompressionOption.Normal);
            using (FileStream fileToAdd = new FileStream(filenameToAdd, FileMode.Open, FileAccess.Read))
            {
               using (Stream dest = i_PackagePart.GetStream())
               {
                  CopyStream(fileToAdd, dest);
               }
            }
         }
      }

      private static void CopyStream(Stream source, Stream target)
      {
         // Copies in 4096-byte chunks until Read returns 0. The last chunk writes only the bytes
         // actually read.
         const int bufSize = 0x1000;
         byte[] buf = new byte[bufSize];
         int bytesRead = 0;
         while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
            target.Write(buf, 0, bytesRead);
      }

      #endregion
   }
}
