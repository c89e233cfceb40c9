/*
 * Static helpers for a Revit family browser. They read and repair the user and company XML load
 * configurations, gather .rfa files under a folder, write preview PNGs and DWFX exports for
 * families, probe parameter units through throwaway shared parameters, and fill the families tree
 * and parameter grid in WinForms controls. The configuration readers deserialize
 * XMLDataLoadConfiguration.xml or XMLCompanyDataLoadConfiguration.xml from the application data
 * folder. When the stored path is unusable, they fall back to the families file in that folder.
 * Trees are built in a hidden TreeView, sorted, then copied into the visible control, and the
 * TreeNode-to-families map is rekeyed to the copies.
 */
using Autodesk.Revit.DB;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.RevitUnitUtils;
using RalveDex.Geometry;
using RalveDex.Revit.SmartBrowser.Applications;
using RalveDex.Revit.SmartBrowser.FailuresHandling;
using RalveDex.Revit.SmartBrowser.OleStorageRead;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using RalveDex.Utilities.AppDomainUtils;
using RalveDex.Utilities.Comparers;
using RalveDex.Utilities.SerializationUtils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RalveDex.Revit.SmartBrowser.CommonFunctions
{
	/// <summary>
	/// Holds only static methods and no fields. Each method works on its arguments, the
	/// configuration files and the Revit or WinForms objects passed in.
	/// </summary>
	public class CommonFunctions
	{
		/// <summary>
		/// Exports the document's current view to a timestamp-named file from
		/// ApplicationData.GetFileName, at `size` pixels, 72 DPI, fit to page, as lossless JPEG. It
		/// reads that file back as a thumbnail and deletes it. The returned image is always
		/// requested at 128 by 128; `size` only sets the export resolution.
		/// </summary>
		public static System.Drawing.Image ExportImageWithApi(Autodesk.Revit.DB.Document doc, int size)
		{
			string fileName = AppDomainUtils.ApplicationData.GetFileName(RalveDex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithMiliseconds(DateTime.Now), AppDomainUtils.ApplicationData.FileExistsAction.Overwrite);
			Autodesk.Revit.DB.ImageExportOptions imageExportOptions = new Autodesk.Revit.DB.ImageExportOptions();
			imageExportOptions.ExportRange = Autodesk.Revit.DB.ExportRange.CurrentView;
			imageExportOptions.FilePath = fileName;
			imageExportOptions.ZoomType = Autodesk.Revit.DB.ZoomFitType.FitToPage;
			imageExportOptions.ImageResolution = Autodesk.Revit.DB.ImageResolution.DPI_72;
			imageExportOptions.ShadowViewsFileType = Autodesk.Revit.DB.ImageFileType.JPEGLossless;
			imageExportOptions.HLRandWFViewsFileType = Autodesk.Revit.DB.ImageFileType.JPEGLossless;
			imageExportOptions.PixelSize = size;
			doc.ExportImage(imageExportOptions);
			imageExportOptions.Dispose();
			System.Drawing.Image thumbnail = RalveDex.Revit.AcListView.ThumbnailExtractor.ImageFromFile(fileName, new System.Drawing.Size(128, 128));
			// The exported file only carries the thumbnail, so it is removed once the image has
			// been read.
			InputOutputUtilities.DeleteFile(fileName);
			return thumbnail;
		}

		/// <summary>
		/// Writes a DWFX of the printable views of an open family document and records the target
		/// path in family.oPathDWFX. The caller must pass readParamsTransaction already started.
		/// For each printable 3D view, the method adds a model line, commits, then starts the
		/// transaction again, so the line stays even if the caller later rolls back. Failures in
		/// sketch-plane creation, model-curve creation and export are logged with fileName and
		/// familiesCountTmp and swallowed. A non-blank dwfxFileName replaces the default target
		/// path.
		/// </summary>
		public static void ExportDWFXFileForFamily(RalveDex.Revit.SmartBrowser.XMLDataClases.oFamily family, Autodesk.Revit.DB.Document familyDocument, Autodesk.Revit.DB.Transaction readParamsTransaction, string fileName, string name, string folder, int familiesCountTmp, string dwfxFileName = "")
		{
			Autodesk.Revit.Creation.FamilyItemFactory factory = familyDocument.FamilyCreate;
			// The default segment runs 0.01 along X from the origin. Revit internal lengths are in
			// feet, so this is about 3 mm.
			Autodesk.Revit.DB.XYZ pointStart = new Autodesk.Revit.DB.XYZ(0.0, 0.0, 0.0);
			Autodesk.Revit.DB.XYZ pointEnd = new Autodesk.Revit.DB.XYZ(0.01, 0.0, 0.0);
			// Replaces the defaults with a point on the first face found and a second point 0.01
			// further along X. If no face yields points, the defaults stay.
			CommonFunctions.GetPointOfAnyFaceInFamilyDocument(familyDocument, ref pointStart, ref pointEnd);
			// These guards keep a non-null segment at least 0.01 long before it is turned into a
			// line.
			if (pointStart == null)
			{
				pointStart = new Autodesk.Revit.DB.XYZ(0.0, 0.0, 0.0);
			}
			if (pointEnd == null)
			{
				pointEnd = new Autodesk.Revit.DB.XYZ(0.01, 0.0, 0.0);
			}
			if (pointStart.DistanceTo(pointEnd) < 0.01)
			{
				pointStart = new Autodesk.Revit.DB.XYZ(0.0, 0.0, 0.0);
				pointEnd = new Autodesk.Revit.DB.XYZ(0.01, 0.0, 0.0);
			}
			Autodesk.Revit.Creation.Application app = familyDocument.Application.Create;
			// Both points share the same Z, and the plane is horizontal (normal Z) through
			// pointStart, so the line lies in the sketch plane that NewModelCurve receives.
			Autodesk.Revit.DB.Curve lineToSketch = LineUtils.NewLine(pointStart, pointEnd, true);
			Autodesk.Revit.DB.Plane geomPlane = PlaneUtils.NewPlane(Autodesk.Revit.DB.XYZ.BasisZ, pointStart);
			Autodesk.Revit.DB.SketchPlane sketchPlane = null;
			// The flag gates model-curve creation. If the sketch plane failed, views are still
			// collected and exported without the line.
			bool skechPlaneCreateSuccess = false;
			try
			{
				sketchPlane = PlaneUtils.NewSketchPlane(familyDocument, geomPlane);
				skechPlaneCreateSuccess = true;
			}
			catch (Exception exception)
			{
				try
				{
					RalveDex.Revit.SmartBrowser.LoggerUtilities.LoggingUtilities.WriteToLogFile("Skech Plane Creation Error. " + exception.Message, fileName, familiesCountTmp);
				}
				catch
				{
				}
			}
			Autodesk.Revit.DB.ViewSet viewSet = new Autodesk.Revit.DB.ViewSet();
			Autodesk.Revit.DB.FilteredElementCollector viewFilter = new Autodesk.Revit.DB.FilteredElementCollector(familyDocument);
			// OfClass narrows viewFilter itself, so the foreach below walks only View elements.
			// The list returned by ToElements is not kept.
			viewFilter.OfClass(typeof(Autodesk.Revit.DB.View)).ToElements();

			foreach (Autodesk.Revit.DB.View view in viewFilter)
			{
				// Only views reporting CanBePrinted enter viewSet; the rest are ignored for both
				// the line and the export.
				if (view.CanBePrinted)
				{
					// A model curve is added once per printable 3D view, so a family with two such
					// views receives two identical lines.
					if (view is Autodesk.Revit.DB.View3D && skechPlaneCreateSuccess)
					{
						try
						{
							factory.NewModelCurve(lineToSketch, sketchPlane);
							// Commit makes the line permanent in familyDocument. The same
							// transaction object is then restarted with the component display
							// name, so the caller still holds a started transaction on return.
							readParamsTransaction.Commit();
							readParamsTransaction.Start(ConfigAppDomain.GetComponentDisplayName());
						}
						catch (Exception exception2)
						{
							try
							{
								RalveDex.Revit.SmartBrowser.LoggerUtilities.LoggingUtilities.WriteToLogFile("Model Curve Creation Error. " + exception2.Message, fileName, familiesCountTmp);
							}
							catch
							{
							}
						}
					}
					viewSet.Insert(view);
				}
			}
			try
			{
				// The default target is folder + name + ".dwfx" with no separator added, so folder
				// has to end in a backslash. For folder D:\Lib\ and name Door.rfa this gives
				// D:\Lib\Door.rfa.dwfx.
				string dwfxFileFullName = string.Concat(new string[]
				{
					folder,
					name,
					".dwfx"
				});
				// A null dwfxFileName throws on Trim. That lands in the catch below, which logs
				// it, and oPathDWFX is not set.
				if (!string.IsNullOrEmpty(dwfxFileName.Trim()))
				{
					dwfxFileFullName = dwfxFileName;
				}
				// An existing file at the target is left in place and not exported again, but
				// oPathDWFX is still pointed at it.
				if (!File.Exists(dwfxFileFullName))
				{
					Autodesk.Revit.DB.DWFXExportOptions dwfxOpts = new Autodesk.Revit.DB.DWFXExportOptions();
					dwfxOpts.MergedViews = true;
					dwfxOpts.ImageQuality = Autodesk.Revit.DB.DWFImageQuality.High;
					// Export receives folder and name separately rather than dwfxFileFullName.
					// Views are merged into one file at high image quality.
					familyDocument.Export(folder, name, viewSet, dwfxOpts);
				}
				family.oPathDWFX = dwfxFileFullName;
			}
			catch (Exception exception3)
			{
				try
				{
					RalveDex.Revit.SmartBrowser.LoggerUtilities.LoggingUtilities.WriteToLogFile("DWFX Export Error. " + exception3.Message, fileName, familiesCountTmp);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Scans the family's non-type, view-independent elements for the first face whose edges
		/// give points. It sets p1 to the first point and p2 to p1 moved 0.01 along X. When nothing
		/// qualifies, p1 and p2 keep the caller's values. An exception outside the per-element loop
		/// resets them to the origin and (0.01, 0, 0).
		/// </summary>
		public static void GetPointOfAnyFaceInFamilyDocument(Autodesk.Revit.DB.Document familyDocument, ref Autodesk.Revit.DB.XYZ p1, ref Autodesk.Revit.DB.XYZ p2)
		{
			try
			{
				Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(familyDocument);
				// These filters change the collector in place, so their return values are not
				// needed.
				collector.WhereElementIsNotElementType().WhereElementIsViewIndependent();
				// Count walks the collector once, and the foreach below walks it again.
				if (collector != null && collector.Count<Autodesk.Revit.DB.Element>() > 0)
				{
					foreach (Autodesk.Revit.DB.Element element in collector)
					{
						if (element != null)
						{
							// Geometry errors on one element are swallowed, so the scan moves on
							// to the next element.
							try
							{
								bool found = false;
								List<Autodesk.Revit.DB.Face> faces = FaceUtils.GetFacesAll(element);
								if (faces != null && faces.Count > 0)
								{
									foreach (Autodesk.Revit.DB.Face face in faces)
									{
										List<Autodesk.Revit.DB.XYZ> listOfPoints = FaceUtils.GetPointsOfFaceEadges(face);
										if (listOfPoints != null && listOfPoints.Count > 0)
										{
											p1 = listOfPoints[0];
											// p2 differs from p1 only in X, which keeps both at
											// one Z for the horizontal sketch plane the caller
											// builds.
											p2 = new Autodesk.Revit.DB.XYZ(listOfPoints[0].X + 0.01, listOfPoints[0].Y, listOfPoints[0].Z);
											found = true;
											break;
										}
									}
								}
								// found ends the element loop once one face gave points, so only
								// the first usable element counts.
								if (found)
								{
									break;
								}
							}
							catch
							{
							}
						}
					}
					// Dispose is reached only when the collector had elements and the loop
					// completed without an outer exception.
					collector.Dispose();
				}
			}
			catch
			{
				p1 = new Autodesk.Revit.DB.XYZ(0.0, 0.0, 0.0);
				p2 = new Autodesk.Revit.DB.XYZ(0.01, 0.0, 0.0);
			}
		}

		/// <summary>
		/// Opens the family at family.oPath as a separate document and exports its DWFX next to the
		/// .rfa through the other overload. It then rolls back the open transaction and closes the
		/// document without saving. The target is oPath + ".dwfx": for D:\Lib\Door.rfa that is
		/// D:\Lib\Door.rfa.dwfx. This is the same string the other overload builds from f_path
		/// D:\Lib\ and name Door.rfa.
		/// </summary>
		public static void ExportDWFXFileForFamily(RalveDex.Revit.SmartBrowser.XMLDataClases.oFamily family, Autodesk.Revit.UI.UIApplication uiApp)
		{
			string dwfxFullPath = family.oPath + ".dwfx";
			string familyPath = family.oPath;
			string[] pathParts = familyPath.Split(new char[]
			{
				'\\'
			});
			// pathParts.Length - 2 needs at least one backslash in oPath, or the indexing throws
			// before any document is opened.
			string _myFileName = pathParts[pathParts.Length - 1];
			string parentDirName = pathParts[pathParts.Length - 2];
			string f_family = _myFileName.Replace(".rfa", string.Empty);
			// Removing the file name from oPath leaves the folder with its trailing backslash. The
			// other overload appends the name to it directly.
			string f_path = family.oPath.ToString().Replace(_myFileName, string.Empty);
			Autodesk.Revit.DB.Document temporaryDocument = uiApp.Application.OpenDocumentFile(family.oPath);
			Autodesk.Revit.DB.Transaction transWriteParams = new Autodesk.Revit.DB.Transaction(temporaryDocument);
			// The failures preprocessor and clear-after-rollback are set before Start, so failures
			// raised while lines are added go to FailureManager.
			Autodesk.Revit.DB.FailureHandlingOptions options = transWriteParams.GetFailureHandlingOptions();
			FailureManager failureManager = new FailureManager();
			options.SetFailuresPreprocessor(failureManager);
			options.SetClearAfterRollback(true);
			transWriteParams.SetFailureHandlingOptions(options);
			transWriteParams.Start(ConfigAppDomain.GetComponentDisplayName());
			try
			{
				// familiesCountTmp is fixed at 1, and oPath is the name written to the log on
				// errors.
				CommonFunctions.ExportDWFXFileForFamily(family, temporaryDocument, transWriteParams, family.oPath, _myFileName, f_path, 1, dwfxFullPath);
				// The other overload leaves the transaction started after each commit, so this
				// rollback undoes only edits since the last restart. Committed lines go away with
				// the unsaved document when it is closed.
				if (transWriteParams != null && transWriteParams.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
				{
					transWriteParams.RollBack();
					temporaryDocument.Close(false);
				}
			}
			catch
			{
				// Cleanup runs only while the transaction is still in the Started state.
				if (transWriteParams != null && transWriteParams.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
				{
					transWriteParams.RollBack();
					temporaryDocument.Close(false);
				}
			}
		}

		/// <summary>
		/// Saves thumCreator's thumbnail of fileName as fileNamePng when that PNG is missing or
		/// pngCreated is false. An existing PNG is rebuilt only when the caller says it was not
		/// created. Errors from the creator, the save and the logging itself are swallowed.
		/// </summary>
		public static void CreatePngWithThumbnailCreator(RalveDex.Revit.SmartBrowser.ThumbnailCreator.ThumbnailCreator thumCreator, string fileName, string fileNamePng, bool pngCreated, int familiesCountTmp)
		{
			try
			{
				if (!File.Exists(fileNamePng) || !pngCreated)
				{
					try
					{
						thumCreator.GetThumbNail(fileName).Save(fileNamePng, ImageFormat.Png);
					}
					catch (Exception exception)
					{
						try
						{
							RalveDex.Revit.SmartBrowser.LoggerUtilities.LoggingUtilities.WriteToLogFile("Thumbnail creation error. " + exception.Message, fileName, familiesCountTmp);
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception exception2)
			{
				try
				{
					RalveDex.Revit.SmartBrowser.LoggerUtilities.LoggingUtilities.WriteToLogFile(exception2.Message, fileName, familiesCountTmp);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Reads the preview image and RevitBuild from the family file's structured storage, sets
		/// version to that build and saves the preview as a PNG. Returns true when a PNG exists
		/// after the save and false on any exception. Returns the incoming pngCreated unchanged
		/// when there is no image or the file was last written in or before a fixed cutoff month.
		/// </summary>
		public static bool CreatePngFromOleStorage(string fileName, string fileNamePng, bool pngCreated, ref string version, bool update = false)
		{
			try
			{
				OleStorage oleFamily = new OleStorage(fileName);
				System.Drawing.Image family = oleFamily.OpenStructuredStorageFile();
				// version is set before the date and image checks, so callers get the build even
				// when no PNG is written. If opening the storage throws, version keeps its
				// previous value.
				version = oleFamily.RevitBuild;
				DateTime creationDate = File.GetLastWriteTime(fileName);
				try
				{
					// The cutoff compares only the year and month of the file's last write time.
					if (family != null && (creationDate.Year > 2007 || (creationDate.Year == 2007 && creationDate.Month > 9)))
					{
						// Bitmap(Image) draws its own copy of the pixels, which lets the source
						// image be disposed before the bitmap is saved.
						Bitmap bitmap = new Bitmap(family);
						if (bitmap != null)
						{
							// With update set, an existing PNG is deleted first so the new preview
							// replaces it.
							if (update && File.Exists(fileNamePng))
							{
								InputOutputUtilities.DeleteFile(fileNamePng);
							}
							try
							{
								family.Dispose();
							}
							catch
							{
							}
							bitmap.Save(fileNamePng, ImageFormat.Png);
							// pngCreated turns true only through this existence check. A save that
							// throws goes to the catch and yields false.
							if (File.Exists(fileNamePng))
							{
								pngCreated = true;
							}
						}
					}
				}
				catch
				{
					pngCreated = false;
				}
			}
			catch
			{
				pngCreated = false;
			}
			return pngCreated;
		}

		/// <summary>
		/// Groups the configuration's non-empty paths by directory and gives each a file name
		/// ending in ".xml". Each directory's names are sorted when there are two or more. For
		/// D:\A\lib and D:\A\b.xml the result maps D:\A to [b.xml, lib.xml]. Returns null when
		/// configuration or Paths is null or empty, and also when any step throws, such as for a
		/// root path whose directory name is null.
		/// </summary>
		public static Dictionary<string, List<string>> GetDirectoryFiles(RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configuration)
		{
			try
			{
				Dictionary<string, List<string>> groupedPaths = new Dictionary<string, List<string>>();
				if (configuration != null && configuration.Paths != null && configuration.Paths.Count > 0)
				{
					foreach (string path in configuration.Paths)
					{
						if (!string.IsNullOrEmpty(path))
						{
							string onlyFileName = Path.GetFileName(path);
							// The check is case-sensitive, so "lib" becomes "lib.xml".
							if (!onlyFileName.EndsWith(".xml"))
							{
								onlyFileName += ".xml";
							}
							string dir = Path.GetDirectoryName(path);
							// Duplicate paths are not filtered out, so one file name can appear
							// twice in a directory's list.
							if (!groupedPaths.ContainsKey(dir))
							{
								groupedPaths.Add(dir, new List<string>
								{
									onlyFileName
								});
							}
							else if (groupedPaths[dir] == null)
							{
								groupedPaths[dir] = new List<string>
								{
									onlyFileName
								};
							}
							else
							{
								groupedPaths[dir].Add(onlyFileName);
							}
						}
					}
					Dictionary<string, List<string>> retDic = new Dictionary<string, List<string>>();
					if (groupedPaths != null && groupedPaths.Count > 0)
					{
						foreach (KeyValuePair<string, List<string>> kvp in groupedPaths)
						{
							retDic.Add(kvp.Key, new List<string>());
							retDic[kvp.Key] = kvp.Value;
							if (kvp.Value != null && kvp.Value.Count > 1)
							{
								// Sorting uses the default string ordering. A single-entry list is
								// passed through as the same list object.
								retDic[kvp.Key] = (from x in kvp.Value
								orderby x
								select x).ToList<string>();
							}
						}
					}
					return retDic;
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Returns whatever Path GetXMLConfiguration settled on after applying its defaults.
		/// </summary>
		public static string GetCurrentXMLFilePath()
		{
			return CommonFunctions.GetXMLConfiguration().Path;
		}

		/// <summary>
		/// Returns the Path chosen by GetXMLConfigurationCompany. This can be an empty string when
		/// none of its listed files exists.
		/// </summary>
		public static string GetCurrentXMLFilePathCompany()
		{
			return CommonFunctions.GetXMLConfigurationCompany().Path;
		}

		/// <summary>
		/// Loads the company configuration from XMLCompanyDataLoadConfiguration.xml. If that fails
		/// or yields null, it builds a new configuration from the CompanyXmlPath install parameter,
		/// when that parameter names an existing file. It then drops every listed path whose file
		/// is missing. When Path names a missing file, Path moves to the first remaining entry, or
		/// to an empty string.
		/// </summary>
		public static RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields GetXMLConfigurationCompany()
		{
			RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields dataLoadConfigurationFields = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
			try
			{
				dataLoadConfigurationFields = (RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(dataLoadConfigurationFields.GetType(), "XMLCompanyDataLoadConfiguration.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			}
			catch
			{
				dataLoadConfigurationFields = null;
			}
			if (dataLoadConfigurationFields == null)
			{
				dataLoadConfigurationFields = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
				try
				{
					RalveDex.Revit.NetworkLicense.Classes.InstallArgsParser argsParser = new RalveDex.Revit.NetworkLicense.Classes.InstallArgsParser(CurrentPackage.InstalledPackage);
					// Any checks for a non-null parameter keyed CompanyXmlPath. Find then takes
					// the first such parameter, so with duplicates only the first value is used.
					if (argsParser.Parameters != null && argsParser.Parameters.Any((Ac.Products.Parameter x) => x != null && (x.Key != null && x.Key == "CompanyXmlPath")))
					{
						string companyPath = (from x in argsParser.Parameters
						where x != null && x.Key == "CompanyXmlPath"
						select x).ToList<Ac.Products.Parameter>().Find((Ac.Products.Parameter x) => x != null && x.Key == "CompanyXmlPath").Value;
						// The install path is adopted only when its file exists. Otherwise the new
						// configuration keeps its constructor defaults.
						if (RalveDex.Utilities.InputOutputUtilities.FileExists(companyPath))
						{
							dataLoadConfigurationFields.Path = companyPath;
							if (dataLoadConfigurationFields.Paths == null)
							{
								dataLoadConfigurationFields.Paths = new List<string>();
							}
							// Paths receives the company path only if the same string is not
							// already listed.
							if (!dataLoadConfigurationFields.Paths.Any((string x) => x == companyPath))
							{
								dataLoadConfigurationFields.Paths.Add(dataLoadConfigurationFields.Path);
							}
						}
					}
				}
				catch
				{
				}
			}
			if (dataLoadConfigurationFields != null)
			{
				try
				{
					// Pruning runs on both the loaded and the fallback configuration. If Paths is
					// null, the exception is swallowed and Path is not checked either.
					dataLoadConfigurationFields.Paths.RemoveAll((string x) => !RalveDex.Utilities.InputOutputUtilities.FileExists(x));
					if (!string.IsNullOrWhiteSpace(dataLoadConfigurationFields.Path) && !RalveDex.Utilities.InputOutputUtilities.FileExists(dataLoadConfigurationFields.Path))
					{
						// Example: a missing Path a.xml with Paths [b.xml] after pruning gives
						// Path b.xml. With Paths empty, Path becomes "". A blank Path is left as
						// it is.
						dataLoadConfigurationFields.Path = (RalveDex.Utilities.CollectionUtils.IsNullOrEmptyIList(dataLoadConfigurationFields.Paths) ? "" : dataLoadConfigurationFields.Paths.FirstOrDefault<string>());
					}
				}
				catch
				{
				}
			}
			return dataLoadConfigurationFields;
		}

		/// <summary>
		/// Loads the user configuration from XMLDataLoadConfiguration.xml and brings Path and Paths
		/// into agreement. With no readable file, both point at the families file in the
		/// application data folder. An empty Path is taken from the sorted Paths or that default,
		/// and a Path not ending in .xml gets the families file name appended.
		/// PngDwfxStorageLocations is non-null whenever the method returns.
		/// </summary>
		public static RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields GetXMLConfiguration()
		{
			RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields dataLoadConfigurationFields = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
			try
			{
				dataLoadConfigurationFields = (RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(dataLoadConfigurationFields.GetType(), "XMLDataLoadConfiguration.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			}
			catch
			{
				dataLoadConfigurationFields = null;
			}
			if (dataLoadConfigurationFields == null)
			{
				// This default is a file path: the application data folder combined with the
				// families file name.
				string initialDirectory = Path.Combine(RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI), RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
				dataLoadConfigurationFields = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
				dataLoadConfigurationFields.Paths.Add(initialDirectory);
				dataLoadConfigurationFields.Path = initialDirectory;
			}
			else
			{
				string path = dataLoadConfigurationFields.Path;
				// Branch one covers no Path and no Paths, so Path falls back to the default
				// families file.
				if (string.IsNullOrEmpty(path) && (dataLoadConfigurationFields.Paths == null || (dataLoadConfigurationFields.Paths != null && dataLoadConfigurationFields.Paths.Count == 0)))
				{
					path = Path.Combine(RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI), RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					dataLoadConfigurationFields.Path = path;
				}
				else if (string.IsNullOrEmpty(path) && dataLoadConfigurationFields.Paths != null && dataLoadConfigurationFields.Paths.Count > 0)
				{
					// Branch two covers no Path but some Paths. The list is replaced by a sorted
					// copy and Path takes its first entry, so [z.xml, a.xml] gives Path a.xml. The
					// local path stays empty, but since Paths is non-empty the add below is
					// skipped.
					if (dataLoadConfigurationFields.Paths.Count > 1)
					{
						dataLoadConfigurationFields.Paths = (from x in dataLoadConfigurationFields.Paths
						orderby x
						select x).ToList<string>();
					}
					dataLoadConfigurationFields.Path = dataLoadConfigurationFields.Paths[0];
				}
				else if (!path.Trim().EndsWith(".xml"))
				{
					// This branch is reached only with a non-empty Path, because the two branches
					// above cover every empty case. A Path not ending in .xml is treated as a
					// folder, so D:\Lib becomes D:\Lib combined with the families file name.
					path = Path.Combine(path, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					dataLoadConfigurationFields.Path = path;
				}
				// When Paths was null or empty, the chosen path becomes its only entry, so Paths
				// then always lists Path.
				if (dataLoadConfigurationFields.Paths == null || (dataLoadConfigurationFields.Paths != null && dataLoadConfigurationFields.Paths.Count == 0))
				{
					if (dataLoadConfigurationFields.Paths == null)
					{
						dataLoadConfigurationFields.Paths = new List<string>();
					}
					dataLoadConfigurationFields.Paths.Add(path);
				}
			}
			// With two or more entries, the default families file is dropped from Paths when it
			// does not exist on disk. A Path equal to the default moves to the first entry. The
			// removal always leaves at least one entry, since the list had more than one.
			if (dataLoadConfigurationFields != null && dataLoadConfigurationFields.Paths != null && dataLoadConfigurationFields.Paths.Count > 1)
			{
				try
				{
					string myDefaultPath = Path.Combine(RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI), RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					if (dataLoadConfigurationFields.Paths.Contains(myDefaultPath) && !File.Exists(myDefaultPath))
					{
						dataLoadConfigurationFields.Paths.Remove(myDefaultPath);
					}
					// A null Path throws on Trim, and the catch leaves the configuration as it
					// stood at that point.
					if (dataLoadConfigurationFields.Path.Trim().Equals(myDefaultPath.Trim()))
					{
						dataLoadConfigurationFields.Path = dataLoadConfigurationFields.Paths[0];
					}
				}
				catch
				{
				}
			}
			if (dataLoadConfigurationFields.PngDwfxStorageLocations == null)
			{
				dataLoadConfigurationFields.PngDwfxStorageLocations = new List<RalveDex.Revit.SmartBrowser.Forms.DataLoadPNGDWFXLocations>();
			}
			return dataLoadConfigurationFields;
		}

		/// <summary>
		/// Splits path, or the configured Path when path is null or empty, into directory and file
		/// name. For D:\Lib\fam.xml they become D:\Lib and fam.xml. The refs stay unchanged when
		/// the resulting path is blank or any step throws.
		/// </summary>
		public static void GetCurrentDirectory(string path, ref string directory, ref string fileName)
		{
			try
			{
				if (string.IsNullOrEmpty(path))
				{
					path = CommonFunctions.GetCurrentXMLFilePath();
				}
				if (!string.IsNullOrWhiteSpace(path))
				{
					fileName = Path.GetFileName(path);
					directory = Path.GetDirectoryName(path);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Uses the company configuration's Path as the fallback. That Path can be an empty string,
		/// in which case the refs stay unchanged.
		/// </summary>
		public static void GetCurrentDirectoryCompany(string path, ref string directory, ref string fileName)
		{
			try
			{
				if (string.IsNullOrEmpty(path))
				{
					path = CommonFunctions.GetCurrentXMLFilePathCompany();
				}
				if (!string.IsNullOrWhiteSpace(path))
				{
					fileName = Path.GetFileName(path);
					directory = Path.GetDirectoryName(path);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Accepts a formula only when it is wrapped in double quotes and every inner quote or
		/// backslash is escaped by a backslash. Inside the outer quotes, a backslash must be
		/// followed by another backslash or a quote, and a bare quote fails.
		/// </summary>
		internal static bool ValidateFormula(string formula)
		{
			if (formula.Length > 1 && formula.StartsWith("\"") && formula.EndsWith("\""))
			{
				// Examples by body text: a\"b passes as an escaped quote, and a"b fails on the
				// bare quote. a\ fails because the backslash ends the text, and the formula ""
				// passes with an empty body.
				string testFormula = formula.Substring(1);
				testFormula = testFormula.Substring(0, testFormula.Length - 1);
				// parsedIndexes records both characters of each escape pair so the loop skips the
				// escaped one. Without it, the second backslash of a \\ pair would start a new
				// escape.
				List<int> parsedIndexes = new List<int>();
				// A body without any backslash or quote needs no scan and is accepted directly.
				if (testFormula.Contains("\\") || testFormula.Contains("\""))
				{
					char[] arrFormula = testFormula.ToCharArray();
					for (int i = 0; i < arrFormula.Length; i++)
					{
						if (!parsedIndexes.Contains(i))
						{
							if (arrFormula[i].ToString() == "\\")
							{
								if (i + 1 >= arrFormula.Length)
								{
									return false;
								}
								if (i + 1 < arrFormula.Length && arrFormula[i + 1].ToString() != "\\" && arrFormula[i + 1].ToString() != "\"")
								{
									return false;
								}
								if (i + 1 < arrFormula.Length && (arrFormula[i + 1].ToString() == "\\" || arrFormula[i + 1].ToString() == "\""))
								{
									parsedIndexes.Add(i);
									parsedIndexes.Add(i + 1);
								}
							}
							else if (arrFormula[i].ToString() == "\"")
							{
								return false;
							}
						}
					}
					return true;
				}
				return true;
			}
			// Anything not wrapped in quotes is rejected, including a lone quote character, whose
			// length is 1.
			return false;
		}

		/// <summary>
		/// Returns true when the company tab is hidden or the Free flag is set. Otherwise it
		/// returns FromUserLocations. That value comes from XMLDataLocationFile.xml when the user
		/// tab is shown, with a default XMLLocation if reading fails, or from XMLLocation(false)
		/// when the user tab is hidden.
		/// </summary>
		internal static bool DefineIfFamiliesShouldBeReadFromLocalMachine()
		{
			if (!StartUp.HideCompanyTab && !StartUp.Free)
			{
				XMLLocation locations = new XMLLocation();
				if (!StartUp.HideUserTab)
				{
					try
					{
						locations = (XMLLocation)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(locations.GetType(), "XMLDataLocationFile.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
					}
					catch
					{
						locations = null;
					}
					if (locations == null)
					{
						locations = new XMLLocation();
					}
				}
				else
				{
					locations = new XMLLocation(false);
				}
				return locations.FromUserLocations;
			}
			return true;
		}

		/// <summary>
		/// Treats a null XMLInformation, or a Version not equal to the XML_Version resource, as
		/// old. Any difference counts, newer or older.
		/// </summary>
		internal static bool CheckIfXmlIsOldVersion(XMLInformation xmlInfo)
		{
			bool oldVersionXML = false;
			if (xmlInfo == null)
			{
				oldVersionXML = true;
			}
			else if (xmlInfo != null && !xmlInfo.Version.Equals(RalveDex.Revit.SmartBrowser.Properties.Resources.XML_Version))
			{
				oldVersionXML = true;
			}
			return oldVersionXML;
		}

		/// <summary>
		/// Sets Enabled to the opposite of status on every descendant of control, recursing through
		/// child containers; status true disables them. The control passed in keeps its own Enabled
		/// state. A failure on one child is swallowed and the loop goes on.
		/// </summary>
		internal static void DisableControl(Control control, bool status)
		{
			if (control != null)
			{
				foreach (object obj in control.Controls)
				{
					Control ctrl = (Control)obj;
					try
					{
						ctrl.Enabled = !status;
						if (ctrl.Controls != null && ctrl.Controls.Count > 0)
						{
							CommonFunctions.DisableControl(ctrl, status);
						}
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Collects every .rfa under rootPath and its subfolders into paths. It skips files in
		/// folders whose path below rootPath contains "archive" in any letter case, and files named
		/// like numbered backups. Returns false with a message box when no .rfa exists or the
		/// search throws. Returns false without a message when every file was filtered out.
		/// </summary>
		public static bool CollectRfaFilePathsFromRootPath(string rootPath, ref HashSet<string> paths, ref string rootFolder)
		{
			// rootFolder is the last backslash-separated segment, so D:\Lib gives Lib, and a
			// rootPath ending in a backslash gives an empty string.
			rootFolder = rootPath.Split(new char[]
			{
				'\\'
			}).Last<string>();
			bool result;
			try
			{
				string[] filesPath = Directory.GetFiles(rootPath, "*.rfa", SearchOption.AllDirectories);
				if (filesPath.Count<string>() == 0)
				{
					MessageBox.Show(Ac.Mui.Localization.GetString("messageSelectAnotherFolder"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					result = false;
				}
				else
				{
					// paths is cleared or created only after files were found. A folder with no
					// .rfa leaves the caller's previous set intact.
					if (paths != null)
					{
						paths.Clear();
					}
					else
					{
						paths = new HashSet<string>();
					}
					foreach (string file in filesPath)
					{
						// Only the part below rootPath is tested. With root D:\Lib,
						// D:\Lib\Archive\Old\a.rfa is skipped. With root D:\Archive\Lib, its own
						// files are kept because the root is removed first.
						bool isArchive = Path.GetDirectoryName(file).Replace(rootPath, "").ToLower().Contains("archive");
						if (File.Exists(file) && !isArchive && !CommonFunctions.CheckIfFileIsBackupFile(file))
						{
							paths.Add(file);
						}
					}
					if (paths != null && paths.Count > 0)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Flags a backup when the name without extension has a dot-separated last part of exactly
		/// four characters that Convert.ToInt32 accepts. Wall.0001.rfa is a backup. Wall.rfa (no
		/// dot part) and Wall.v2ab.rfa (not a number) are not. A four-character part such as -123
		/// also parses and counts.
		/// </summary>
		internal static bool CheckIfFileIsBackupFile(string file)
		{
			bool isBackup = false;
			string[] nameParts = Path.GetFileNameWithoutExtension(file).Split(new char[]
			{
				'.'
			});
			if (nameParts.Length > 1)
			{
				object lastPart = null;
				string lastPartStr = nameParts[nameParts.Length - 1];
				if (lastPartStr.Length == 4)
				{
					try
					{
						lastPart = Convert.ToInt32(lastPartStr);
					}
					catch (Exception)
					{
						lastPart = null;
					}
				}
				if (lastPart != null)
				{
					isBackup = true;
				}
			}
			return isBackup;
		}

		/// <summary>
		/// Maps parameterType to a UnitType. For measurable units, it returns the display unit and
		/// storage type of a throwaway shared parameter of that type. Number and Undefined units
		/// get DUT_UNDEFINED and true, with storageType untouched. A message naming parameterName
		/// is shown, and false returned, only when reading the document's units or format options
		/// throws.
		/// </summary>
		internal static bool GetUnitTypeAndDisplayUnitTypeForParameterType(Document document, ParameterType parameterType, ref UnitType ut, ref Autodesk.Revit.DB.DisplayUnitType dut, ref StorageType storageType, string parameterName)
		{
			ut = UnitTypeEnumerator.GetUnitType(parameterType);
			bool result;
			if (ut != UnitType.UT_Number && ut != UnitType.UT_Undefined)
			{
				try
				{
					Units units = document.GetUnits();
					FormatOptions formatOptions = units.GetFormatOptions(ut);
					dut = formatOptions.DisplayUnits;
					storageType = StorageType.None;
					// The value read from formatOptions is replaced here. dut ends up as the
					// temporary parameter's display unit, or DUT_UNDEFINED when that probe failed,
					// and the method still returns true in that case.
					dut = CommonFunctions.CreateTMPSharedParameterToGetDisplayUnitType(document, parameterType, ut, ref storageType);
					result = true;
				}
				catch
				{
					MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageParameterCannotBeCreated"), parameterName, LabelUtils.GetLabelFor(parameterType), LabelUtils.GetLabelFor(ut)), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					result = false;
				}
				return result;
			}
			dut = Autodesk.Revit.DB.DisplayUnitType.DUT_UNDEFINED;
			return true;
		}

		/// <summary>
		/// Creates a timestamp-named shared parameter on the Project Information category and reads
		/// its DisplayUnitType and StorageType. It then rolls the transaction back so the document
		/// keeps no trace. The temporary shared-parameter file name is next passed to
		/// ApplicationData.GetFileName with FileExistsAction.Move. Any failure rolls back a started
		/// transaction and returns DUT_UNDEFINED with storageType unchanged.
		/// </summary>
		internal static Autodesk.Revit.DB.DisplayUnitType CreateTMPSharedParameterToGetDisplayUnitType(Document document, ParameterType parameterType, Autodesk.Revit.DB.UnitType ut, ref StorageType storageType)
		{
			Transaction transaction = null;
			Autodesk.Revit.DB.DisplayUnitType result;
			try
			{
				string tmpSPName = RalveDex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true);
				transaction = new Transaction(document);
				transaction.Start(CurrentComponent.Component.DisplayName);
				Dictionary<string, RalveDex.Revit.Extentions.Utilities.SharedParameters.Definition> sharedParametersToCreate = new Dictionary<string, RalveDex.Revit.Extentions.Utilities.SharedParameters.Definition>();
				Autodesk.Revit.DB.Categories categories = document.Settings.Categories;
				CategorySet catSet = new CategorySet();
				catSet.Insert(categories[BuiltInCategory.OST_ProjectInformation]);
				// Binding to OST_ProjectInformation lets the value be read back from
				// document.ProjectInformation, the single element of that category.
				sharedParametersToCreate[tmpSPName] = new RalveDex.Revit.Extentions.Utilities.SharedParameters.Definition(tmpSPName, parameterType, catSet, BuiltInParameterGroup.PG_IDENTITY_DATA, true, false);
				RalveDex.Revit.Extentions.Utilities.SharedParameters.CreateSharedParametersNew(document, GlobalConstants.File_temporarySharedParametersFile, CurrentComponent.Component.DisplayName, sharedParametersToCreate, true, false, false, false, false, false);
				Autodesk.Revit.DB.Parameter tmpParam = RalveDex.ElementUtils.ParameterUtils.GetParameter(document.ProjectInformation, tmpSPName);
				// If GetParameter finds nothing, reading DisplayUnitType throws, and the catch
				// returns DUT_UNDEFINED.
				Autodesk.Revit.DB.DisplayUnitType dut = tmpParam.DisplayUnitType;
				storageType = tmpParam.StorageType;
				// Both values are read into locals before the rollback undoes the parameter, so
				// the result survives the undo.
				transaction.RollBack();
				transaction.Dispose();
				try
				{
					AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.File_temporarySharedParametersFile, AppDomainUtils.ApplicationData.FileExistsAction.Move);
				}
				catch
				{
				}
				result = dut;
			}
			catch
			{
				if (transaction != null && transaction.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
				{
					transaction.RollBack();
					transaction.Dispose();
				}
				result = Autodesk.Revit.DB.DisplayUnitType.DUT_UNDEFINED;
			}
			return result;
		}

		/// <summary>
		/// Tests whether a shared parameter of parameterType can be created in parameterGroup. It
		/// adds a timestamp-named one on Project Information inside a transaction that is rolled
		/// back in both paths. Returns true only when the parameter is found on ProjectInformation.
		/// On any exception it rolls back, hands the temporary shared-parameter file to GetFileName
		/// with Move as the success path does, and returns false.
		/// </summary>
		internal static bool CreateTMPSharedParameterForCheck(Document document, ParameterType parameterType, BuiltInParameterGroup parameterGroup)
		{
			Transaction transaction = null;
			bool result;
			try
			{
				bool foundStatus = true;
				string tmpSPName = RalveDex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true);
				transaction = new Transaction(document);
				transaction.Start(CurrentComponent.Component.DisplayName);
				Dictionary<string, RalveDex.Revit.Extentions.Utilities.SharedParameters.Definition> sharedParametersToCreate = new Dictionary<string, RalveDex.Revit.Extentions.Utilities.SharedParameters.Definition>();
				Autodesk.Revit.DB.Categories categories = document.Settings.Categories;
				CategorySet catSet = new CategorySet();
				catSet.Insert(categories[BuiltInCategory.OST_ProjectInformation]);
				sharedParametersToCreate[tmpSPName] = new RalveDex.Revit.Extentions.Utilities.SharedParameters.Definition(tmpSPName, parameterType, catSet, parameterGroup, true, false);
				RalveDex.Revit.Extentions.Utilities.SharedParameters.CreateSharedParametersNew(document, GlobalConstants.File_temporarySharedParametersFile, CurrentComponent.Component.DisplayName, sharedParametersToCreate, true, false, false, false, false, false);
				Autodesk.Revit.DB.Parameter tmpParam = RalveDex.ElementUtils.ParameterUtils.GetParameter(document.ProjectInformation, tmpSPName);
				if (tmpParam == null)
				{
					foundStatus = false;
				}
				transaction.RollBack();
				transaction.Dispose();
				try
				{
					AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.File_temporarySharedParametersFile, AppDomainUtils.ApplicationData.FileExistsAction.Move);
				}
				catch
				{
				}
				result = foundStatus;
			}
			catch
			{
				if (transaction != null && transaction.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
				{
					transaction.RollBack();
					transaction.Dispose();
				}
				try
				{
					AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.File_temporarySharedParametersFile, AppDomainUtils.ApplicationData.FileExistsAction.Move);
				}
				catch
				{
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Builds a label from insertType. The first key from the semicolon-separated
		/// Parameter_Based resource that occurs in insertType is removed, every occurrence of it,
		/// and the localized messageBased word is appended after a space. With a key K and
		/// insertType "K Host" the result is "Host" plus that word. The suffix is added even when
		/// no key matches. A null or empty insertType, or an exception, returns the text as it
		/// stood.
		/// </summary>
		internal static string CorrectBasedMessage(string insertType)
		{
			try
			{
				if (!string.IsNullOrEmpty(insertType))
				{
					string[] basedKeys = RalveDex.Revit.SmartBrowser.Properties.Resources.Parameter_Based.Split(new char[]
					{
						';'
					});
					foreach (string item in basedKeys)
					{
						if (!string.IsNullOrEmpty(item) && insertType.Contains(item.Trim()))
						{
							insertType = insertType.Replace(item.Trim(), "");
							break;
						}
					}
					insertType = insertType.Trim() + " " + Ac.Mui.Localization.GetString("messageBased").Trim();
				}
			}
			catch
			{
			}
			return insertType;
		}

		/// <summary>
		/// Deletes, with all contents, a folder under the roaming application data folder. That
		/// folder is productFolder\subProductFolder\SellImagesTmp when both names are given,
		/// otherwise folderSpecific. An absent folder is skipped, and errors are swallowed.
		/// </summary>
		internal static void DeleteTmpSpecificFolder(string folderSpecific, string productFolder, string subProductFolder)
		{
			try
			{
				string subFolder = string.Empty;
				if (!string.IsNullOrEmpty(productFolder) && !string.IsNullOrEmpty(subProductFolder))
				{
					subFolder = Path.Combine(productFolder, subProductFolder);
				}
				if (!string.IsNullOrEmpty(subFolder))
				{
					subFolder = Path.Combine(subFolder, "SellImagesTmp");
				}
				string dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				if (string.IsNullOrEmpty(subFolder))
				{
					subFolder = folderSpecific;
				}
				string fullPath = Path.Combine(dir, subFolder);
				if (Directory.Exists(fullPath))
				{
					Directory.Delete(fullPath, true);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets XMLFilePath to the families file inside the configured Path when that Path is an
		/// existing directory, otherwise inside the application data folder. The configuration file
		/// is read again on each call, and a read failure counts as no configuration.
		/// </summary>
		internal static void GetXMLFilePath(ref string XMLFilePath)
		{
			RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields searchConfiguration = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
			try
			{
				searchConfiguration = (RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(searchConfiguration.GetType(), "XMLDataLoadConfiguration.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			}
			catch
			{
				searchConfiguration = null;
			}
			string initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			if (searchConfiguration == null)
			{
				XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
			}
			else
			{
				try
				{
					// Path has to name an existing directory here. A Path naming a file fails
					// Directory.Exists and takes the fallback.
					if (!string.IsNullOrEmpty(searchConfiguration.Path) && Directory.Exists(searchConfiguration.Path))
					{
						initialDirectory = searchConfiguration.Path;
						XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					}
					else
					{
						initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
						XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					}
				}
				catch
				{
					initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
					XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
				}
			}
		}

		/// <summary>
		/// Chooses the path the same way as the one-argument overload. It also sets _exportDWFX
		/// from the configuration, defaulting to true when there is no configuration or reading the
		/// flag throws.
		/// </summary>
		internal static void GetXMLFilePath(ref string XMLFilePath, ref bool _exportDWFX)
		{
			RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields searchConfiguration = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
			try
			{
				searchConfiguration = (RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(searchConfiguration.GetType(), "XMLDataLoadConfiguration.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			}
			catch
			{
				searchConfiguration = null;
			}
			string initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			if (searchConfiguration == null)
			{
				XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
				_exportDWFX = true;
			}
			else
			{
				try
				{
					try
					{
						bool exportDWFX = searchConfiguration.exportDWFX;
						_exportDWFX = searchConfiguration.exportDWFX;
					}
					catch
					{
						_exportDWFX = true;
					}
					if (!string.IsNullOrEmpty(searchConfiguration.Path) && Directory.Exists(searchConfiguration.Path))
					{
						initialDirectory = searchConfiguration.Path;
						XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					}
					else
					{
						initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
						XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					}
				}
				catch
				{
					initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
					XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
				}
			}
		}

		/// <summary>
		/// Sets initiaFolder to the configured Path when it is an existing directory, otherwise to
		/// the application data folder.
		/// </summary>
		internal static void GetXMLFileFolder(ref string initiaFolder)
		{
			RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields searchConfiguration = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
			try
			{
				searchConfiguration = (RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(searchConfiguration.GetType(), "XMLDataLoadConfiguration.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			}
			catch
			{
				searchConfiguration = null;
			}
			string initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			if (searchConfiguration == null)
			{
				initiaFolder = initialDirectory;
			}
			else if (!string.IsNullOrEmpty(searchConfiguration.Path) && Directory.Exists(searchConfiguration.Path))
			{
				initialDirectory = searchConfiguration.Path;
				initiaFolder = initialDirectory;
			}
			else
			{
				initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
				initiaFolder = initialDirectory;
			}
		}

		/// <summary>
		/// Returns false and leaves XMLFilePath untouched when there is no configuration, Path is
		/// empty, or Path is not an existing directory. Otherwise it points XMLFilePath at the
		/// families file in Path and returns true.
		/// </summary>
		internal static bool GetXMLFilePathBool(ref string XMLFilePath)
		{
			RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields searchConfiguration = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
			try
			{
				searchConfiguration = (RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(searchConfiguration.GetType(), "XMLDataLoadConfiguration.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			}
			catch
			{
				searchConfiguration = null;
			}
			string initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			if (searchConfiguration == null || (searchConfiguration != null && string.IsNullOrEmpty(searchConfiguration.Path)) || (searchConfiguration != null && !string.IsNullOrEmpty(searchConfiguration.Path) && !Directory.Exists(searchConfiguration.Path)))
			{
				return false;
			}
			initialDirectory = searchConfiguration.Path;
			XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
			return true;
		}

		/// <summary>
		/// Chooses the path like GetXMLFilePath but also requires write permission in the
		/// configured folder. When the folder exists without permission, or does not exist, the
		/// user gets a warning, and XMLFilePath falls back to the families file in the application
		/// data folder.
		/// </summary>
		internal static void GetXMLFilePathWithPermissionCheck(ref string XMLFilePath)
		{
			RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields searchConfiguration = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
			try
			{
				searchConfiguration = (RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(searchConfiguration.GetType(), "XMLDataLoadConfiguration.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			}
			catch
			{
				searchConfiguration = null;
			}
			string initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			if (searchConfiguration == null)
			{
				XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
			}
			else
			{
				try
				{
					bool validPath = true;
					if (!string.IsNullOrEmpty(searchConfiguration.Path) && Directory.Exists(searchConfiguration.Path) && validPath)
					{
						// validPath starts true and is re-evaluated only for an existing folder. A
						// missing folder reaches the else branch through Directory.Exists alone.
						validPath = AppDomainUtils.ApplicationData.CheckWritePermissionsInApplicationDataFolder(searchConfiguration.Path);
					}
					if (!string.IsNullOrEmpty(searchConfiguration.Path) && Directory.Exists(searchConfiguration.Path) && validPath)
					{
						initialDirectory = searchConfiguration.Path;
						XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					}
					else
					{
						if (Directory.Exists(searchConfiguration.Path) && !validPath)
						{
							MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageNoPermissions"), searchConfiguration.Path, CurrentPackage.Package.DisplayName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						// An empty Path also fails Directory.Exists, so it shows the
						// folder-not-found message with an empty folder name.
						if (!Directory.Exists(searchConfiguration.Path))
						{
							MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageFolderNotFound"), searchConfiguration.Path, CurrentPackage.Package.DisplayName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
						XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					}
				}
				catch
				{
					initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
					XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
				}
			}
		}

		/// <summary>
		/// Combines the permission check with the exportDWFX flag. No configuration gives true, but
		/// an exception while reading the flag gives false, unlike the other exportDWFX overload.
		/// </summary>
		internal static void GetXMLFilePathWithPermisionAndExportCheck(ref string XMLFilePath, ref bool exportDWFX)
		{
			RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields searchConfiguration = new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
			try
			{
				searchConfiguration = (RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(searchConfiguration.GetType(), "XMLDataLoadConfiguration.xml", RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			}
			catch
			{
				searchConfiguration = null;
			}
			string initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
			if (searchConfiguration == null)
			{
				XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
				exportDWFX = true;
			}
			else
			{
				try
				{
					bool validPath = true;
					try
					{
						bool debugExportSearch = searchConfiguration.exportDWFX;
						exportDWFX = searchConfiguration.exportDWFX;
					}
					catch
					{
						exportDWFX = false;
					}
					if (!string.IsNullOrEmpty(searchConfiguration.Path) && Directory.Exists(searchConfiguration.Path) && validPath)
					{
						validPath = AppDomainUtils.ApplicationData.CheckWritePermissionsInApplicationDataFolder(searchConfiguration.Path);
					}
					if (!string.IsNullOrEmpty(searchConfiguration.Path) && Directory.Exists(searchConfiguration.Path) && validPath)
					{
						initialDirectory = searchConfiguration.Path;
						XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					}
					else
					{
						if (Directory.Exists(searchConfiguration.Path) && !validPath)
						{
							MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageNoPermissions"), searchConfiguration.Path, CurrentPackage.Package.DisplayName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						if (!Directory.Exists(searchConfiguration.Path))
						{
							MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageFolderNotFound"), searchConfiguration.Path, CurrentPackage.Package.DisplayName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
						XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
					}
				}
				catch
				{
					initialDirectory = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFolderPath(RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_ProductLI, RalveDex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProductLI);
					XMLFilePath = Path.Combine(initialDirectory, RalveDex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
				}
			}
		}

		/// <summary>
		/// Replaces parametersDT with a new table. Its column names are the keys
		/// PopulateDataGridView writes and ColorInstanceParameters reads, so renaming one here
		/// breaks both. The three hid columns carry the instance flag, shared flag and comparison
		/// result that the grid hides and uses for colouring.
		/// </summary>
		internal static void InitializeParametersDT(ref DataTable parametersDT)
		{
			parametersDT = new DataTable();
			parametersDT.Columns.Add("tdParameterName", typeof(string));
			parametersDT.Columns.Add("tdParameterGroup", typeof(string));
			parametersDT.Columns.Add("tdParameterValue", typeof(string));
			parametersDT.Columns.Add("tdParameterFormula", typeof(string));
			parametersDT.Columns.Add("tdParameterType", typeof(string));
			parametersDT.Columns.Add("tdParameterUnits", typeof(string));
			parametersDT.Columns.Add("hidIsInstance", typeof(bool));
			parametersDT.Columns.Add("hidIsShared", typeof(bool));
			parametersDT.Columns.Add("hidComparisionResult", typeof(FamilyComparisionResult));
		}

		/// <summary>
		/// Fills four search combo boxes with localized items and selects the first item in each,
		/// but only while comboBoxFilterTerm is empty, so repeated calls add nothing. The
		/// categories go to comboBoxSearchType and the simple terms to comboBoxFilterTerm. The
		/// terms with comparison operators go to comboBoxFilterTermAnd, and the single
		/// parameter-value item to comboBoxSearchTypeAnd. Equal localized strings collapse into one
		/// item in each HashSet.
		/// </summary>
		internal static void PopulateSearchFields(ComboBox comboBoxFilterTerm, ComboBox comboBoxSearchType, ComboBox comboBoxFilterTermAnd, ComboBox comboBoxSearchTypeAnd)
		{
			HashSet<string> categories = new HashSet<string>
			{
				Ac.Mui.Localization.GetString("comboBoxItemSearchFamilyName"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchFamilyType"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchParameterName"),
				Ac.Mui.Localization.GetString("columnHeaderVersion")
			};
			HashSet<string> searchTypes = new HashSet<string>
			{
				Ac.Mui.Localization.GetString("comboBoxItemSearchParameterValue")
			};
			HashSet<string> filterTermsSimple = new HashSet<string>
			{
				Ac.Mui.Localization.GetString("comboBoxItemSearchContains"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchEquals"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith")
			};
			HashSet<string> filterTermsAdvanced = new HashSet<string>
			{
				Ac.Mui.Localization.GetString("comboBoxItemSearchContains"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchEquals"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchIsGreaterThan"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchIsGreaterThanOrEqualsTo"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchIsLessThan"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchIsLessThanOrEqualsTo"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith"),
				Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith")
			};
			// Only comboBoxFilterTerm is checked, so the other three are taken to be empty with
			// it. SelectedIndex 0 is valid because each set holds at least one item.
			if (comboBoxFilterTerm.Items.Count == 0)
			{
				for (int i = 0; i < categories.Count; i++)
				{
					comboBoxSearchType.Items.Add(categories.ElementAt(i));
				}
				for (int j = 0; j < filterTermsSimple.Count; j++)
				{
					comboBoxFilterTerm.Items.Add(filterTermsSimple.ElementAt(j));
				}
				for (int k = 0; k < filterTermsAdvanced.Count; k++)
				{
					comboBoxFilterTermAnd.Items.Add(filterTermsAdvanced.ElementAt(k));
				}
				for (int l = 0; l < searchTypes.Count; l++)
				{
					comboBoxSearchTypeAnd.Items.Add(searchTypes.ElementAt(l));
				}
				comboBoxSearchType.SelectedIndex = 0;
				comboBoxFilterTerm.SelectedIndex = 0;
				comboBoxSearchTypeAnd.SelectedIndex = 0;
				comboBoxFilterTermAnd.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Rebuilds treeViewFamilies and treeFamilies, which maps each leaf node to its families.
		/// Unless onlyUpdate is set, families is reloaded from XMLFilePath and ordered by folder
		/// parent name. Each selected field adds one level, and mlFolder adds one level per
		/// directory segment. When a selected field is a type parameter, each type becomes an
		/// entry: a clone of its family holding only that type. The tree is built hidden, sorted
		/// and copied into the visible control, and the map is rekeyed to the copies.
		/// </summary>
		internal static void UpdateTree(ref Families families, string XMLFilePath, ref Dictionary<TreeNode, List<oFamily>> treeFamilies, ref TreeView treeViewFamilies, ref int pathIndex, ref TreeNode parentNode, TreeConfigurationSettings configuration, bool onlyUpdate, Document doc)
		{
			if (!onlyUpdate)
			{
				// The old list is cleared before the reload replaces families. A null families
				// first gets a new instance, which the reload then overwrites.
				if (families != null && families.OFamily != null && families.OFamily.Count > 0)
				{
					families.OFamily.Clear();
				}
				else if (families == null)
				{
					families = new Families();
				}
				families = Families.OpenFamiliesLibraryFromPath(XMLFilePath, true);
				// The progress form is shown only when it is not already visible and ITXMenu is
				// off.
				if (!Ac.Gui.Forms.Progress.IsShown && !StartUp.ITXMenu)
				{
					Ac.Gui.Forms.Progress.Show(false);
				}
			}
			if (families != null && families.OFamily != null && families.OFamily.Count > 0)
			{
				if (!onlyUpdate)
				{
					families.OrderFamiliesByFolderParentName();
				}
				if (families != null && families.OFamily.Count > 0)
				{
					// Type-parameter fields whose name no type uses are removed from configuration
					// itself, so the object the caller passed loses them. An empty name list
					// leaves configuration as it is.
					List<string> typesParameters = oFamily.ExtractAllTypeParameterNames(families.OFamily);
					if (!CollectionUtils.IsNullOrEmptyIList(typesParameters))
					{
						configuration.TreeConfigurationFields.RemoveAll((TreeViewConfigurationData x) => x.IsTypeParameter && !typesParameters.Any((string p) => p == x.FilterFieldName));
					}
					treeFamilies.Clear();
					treeViewFamilies.Nodes.Clear();
					treeViewFamilies.BeginUpdate();
					// Nodes go into a hidden TreeView so sorting and copying finish before
					// anything reaches the visible control.
					TreeView tempValues = new TreeView();
					TreeNode parent = tempValues.Nodes.Add(GlobalConstants.treeRootFamilies);
					// Type mode is chosen when at least one selected field is a type parameter;
					// otherwise the per-family loop in the else branch runs.
					if (configuration.TreeConfigurationFields.Any((TreeViewConfigurationData x) => x.IsTypeParameter && x.FilterFieldSelected))
					{
						List<RalveDex.Revit.SmartBrowser.XMLDataClases.oType> allTypes = new List<RalveDex.Revit.SmartBrowser.XMLDataClases.oType>();
						using (List<oFamily>.Enumerator enumerator = families.OFamily.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								oFamily fam = enumerator.Current;
								// Each type is stamped with its family's path so the loop below
								// can find the family from the type alone.
								fam.Types.ForEach(delegate(RalveDex.Revit.SmartBrowser.XMLDataClases.oType t)
								{
									t.FamilyPath = fam.oPath;
								});
							}
						}
						families.OFamily.ForEach(delegate(oFamily f)
						{
							allTypes.AddRange(f.Types);
						});
						int allTypesCount = allTypes.Count;
						for (int i = 0; i < allTypesCount; i++)
						{
							RalveDex.Revit.SmartBrowser.XMLDataClases.oType type = allTypes[i];
							// Lookup by oPath takes the first family with that path. Families
							// sharing a path all resolve to that first one, and a family whose
							// .rfa no longer exists is skipped.
							oFamily tempFamily = (from f in families.OFamily
							where f.oPath == type.FamilyPath
							select f).FirstOrDefault<oFamily>();
							if (tempFamily != null && File.Exists(tempFamily.oPath))
							{
								// The XML clone gives each entry its own family object, whose
								// Types can be cut to one type without touching families.OFamily.
								tempFamily = Serializer.CloneObjectByXmlSerialization<oFamily>(tempFamily);
								TreeNode node = parent;
								int fields = 0;
								// pathIndex is reset for every entry. It counts the directory
								// segments placed so far and stays visible to the caller through
								// the ref.
								pathIndex = 0;
								string pathRoot = string.Empty;
								string[] pathToRoot = null;
								for (int j = 0; j < configuration.TreeConfigurationFields.Count; j++)
								{
									if (configuration.TreeConfigurationFields[j].FilterFieldSelected)
									{
										TreeNode parentNode2 = null;
										object val = null;
										if (configuration.TreeConfigurationFields[j].IsTypeParameter)
										{
											// The value is looked up by parameter name on this
											// type and formatted through the project document doc.
											// A missing parameter leaves val null, and it becomes
											// <Empty> below.
											ParameterData parameter = type.Parameters.Find((ParameterData x) => x.ParameterName == configuration.TreeConfigurationFields[j].FilterFieldName);
											if (parameter != null)
											{
												val = ParameterData.GetParameterValueStringByProject(parameter, doc, true);
											}
										}
										else
										{
											val = oFamily.GetValueByFilterName(configuration.TreeConfigurationFields[j].MlCode, tempFamily);
										}
										if (val == null)
										{
											val = "<Empty>";
										}
										// Path parts are extracted once per entry, on the first
										// mlFolder field. For D:\Lib\Doors\Int\x.rfa, pathRoot is
										// D:\, the parts are Lib, Doors and Int, and fields is 3.
										if (configuration.TreeConfigurationFields[j].MlCode == "mlFolder" && string.IsNullOrEmpty(pathRoot) && pathToRoot == null)
										{
											CommonFunctions.ExtractPathPartsFromFamily(tempFamily.oPath, ref fields, ref pathRoot, ref pathToRoot);
										}
										if (configuration.TreeConfigurationFields[j].MlCode == "mlFolder")
										{
											// Each pass of the mlFolder field takes the next
											// directory segment and advances pathIndex.
											val = pathToRoot[pathIndex];
											pathIndex++;
										}
										parentNode = null;
										string key2 = configuration.TreeConfigurationFields[j].MlCode;
										// Folder keys hold the root and all segments up to this
										// one, joined without separators. Lib, Doors and Int give
										// mlFolder.D:\Lib, mlFolder.D:\LibDoors and
										// mlFolder.D:\LibDoorsInt. Same-named folders under
										// different parents therefore get different keys.
										if (configuration.TreeConfigurationFields[j].MlCode == "mlFolder" && !string.IsNullOrEmpty(pathRoot))
										{
											key2 = key2 + "." + pathRoot;
											key2 = CommonFunctions.AddPathPartsForName(pathIndex, pathToRoot, key2);
										}
										// SearchForNode checks the whole subtree below node for
										// matching text and tag, so an existing node is reused
										// rather than duplicated.
										parentNode = CommonFunctions.SearchForNode(val, key2, node);
										if (parentNode != null)
										{
											parentNode2 = parentNode;
										}
										if (parentNode2 == null)
										{
											// A value that is null or prints as empty goes into a
											// shared <Empty> child instead of a node with blank
											// text.
											if (val == null || string.IsNullOrEmpty(val.ToString()))
											{
												parentNode2 = CommonFunctions.SearchForNode("<Empty>", key2, node);
												if (parentNode2 == null)
												{
													parentNode2 = node.Nodes.Add("<Empty>");
												}
											}
											else
											{
												parentNode2 = new TreeNode(val.ToString());
												if (configuration.TreeConfigurationFields[j].MlCode == "mlFolder")
												{
													parentNode2.Name = key2;
												}
												node.Nodes.Add(parentNode2);
											}
											// Folder nodes are tagged with their full key and
											// other nodes with the field code. SearchForNode
											// matching and SetImages icons both rely on these
											// tags.
											if (configuration.TreeConfigurationFields[j].MlCode == "mlFolder")
											{
												parentNode2.Tag = key2;
											}
											else
											{
												parentNode2.Tag = configuration.TreeConfigurationFields[j].MlCode;
											}
										}
										node = parentNode2;
										// Stepping j back repeats the mlFolder field until every
										// segment has its own level. Lib, Doors and Int take three
										// passes before the next field is processed.
										if (configuration.TreeConfigurationFields[j].MlCode == "mlFolder" && pathIndex < fields)
										{
											j--;
										}
									}
								}
								// The deepest node reached is this entry's leaf. With no fields
								// selected it is the root itself.
								if (!treeFamilies.ContainsKey(node))
								{
									treeFamilies.Add(node, new List<oFamily>());
								}
								// The clone keeps only the current type. A family with three types
								// appears as three entries, which can sit under different nodes.
								tempFamily.Types = new List<RalveDex.Revit.SmartBrowser.XMLDataClases.oType>
								{
									type
								};
								treeFamilies[node].Add(tempFamily);
							}
						}
					}
					else
					{
						// Family mode places each family whose .rfa still exists, using the same
						// level-building steps but with values taken only from family fields.
						int count = families.OFamily.Count;
						int i2 = 0;
						while (i2 < count)
						{
							oFamily tempFamily2 = families.OFamily[i2];
							if (File.Exists(tempFamily2.oPath))
							{
								TreeNode node2 = parent;
								int fields2 = 0;
								pathIndex = 0;
								string pathRoot2 = string.Empty;
								string[] pathToRoot2 = null;
								for (int k = 0; k < configuration.TreeConfigurationFields.Count; k++)
								{
									if (configuration.TreeConfigurationFields[k].FilterFieldSelected)
									{
										TreeNode parentNode3 = null;
										object val2 = oFamily.GetValueByFilterName(configuration.TreeConfigurationFields[k].MlCode, tempFamily2);
										if (configuration.TreeConfigurationFields[k].MlCode == "mlFolder" && string.IsNullOrEmpty(pathRoot2) && pathToRoot2 == null)
										{
											CommonFunctions.ExtractPathPartsFromFamily(tempFamily2.oPath, ref fields2, ref pathRoot2, ref pathToRoot2);
										}
										if (configuration.TreeConfigurationFields[k].MlCode == "mlFolder")
										{
											val2 = pathToRoot2[pathIndex];
											pathIndex++;
										}
										parentNode = null;
										string key3 = configuration.TreeConfigurationFields[k].MlCode;
										if (configuration.TreeConfigurationFields[k].MlCode == "mlFolder" && !string.IsNullOrEmpty(pathRoot2))
										{
											key3 = key3 + "." + pathRoot2;
											key3 = CommonFunctions.AddPathPartsForName(pathIndex, pathToRoot2, key3);
										}
										parentNode = CommonFunctions.SearchForNode(val2, key3, node2);
										if (parentNode != null)
										{
											parentNode3 = parentNode;
										}
										if (parentNode3 == null)
										{
											if (val2 == null || string.IsNullOrEmpty(val2.ToString()))
											{
												parentNode3 = CommonFunctions.SearchForNode("<Empty>", key3, node2);
												if (parentNode3 == null)
												{
													parentNode3 = node2.Nodes.Add("<Empty>");
												}
											}
											else
											{
												parentNode3 = new TreeNode(val2.ToString());
												if (configuration.TreeConfigurationFields[k].MlCode == "mlFolder")
												{
													parentNode3.Name = key3;
												}
												node2.Nodes.Add(parentNode3);
											}
											if (configuration.TreeConfigurationFields[k].MlCode == "mlFolder")
											{
												parentNode3.Tag = key3;
											}
											else
											{
												parentNode3.Tag = configuration.TreeConfigurationFields[k].MlCode;
											}
										}
										node2 = parentNode3;
										if (configuration.TreeConfigurationFields[k].MlCode == "mlFolder" && pathIndex < fields2)
										{
											k--;
										}
									}
								}
								if (!treeFamilies.ContainsKey(node2))
								{
									treeFamilies.Add(node2, new List<oFamily>());
								}
								treeFamilies[node2].Add(tempFamily2);
							}
							i2++;
						}
					}
					if (tempValues != null && tempValues.Nodes != null && tempValues.Nodes.Count > 0)
					{
						// Sort orders every level of the hidden tree by node text before the copy
						// is made.
						tempValues.Sort();
						Dictionary<TreeNode, List<oFamily>> newTreeFamilies = new Dictionary<TreeNode, List<oFamily>>();
						// treeFamilies is keyed by nodes of the hidden tree. The copy builds
						// newTreeFamilies keyed by the copied nodes, and the map is swapped only
						// when a copy was returned.
						TreeNode copied = CommonFunctions.DublicateNode(tempValues.Nodes[0], treeFamilies, ref newTreeFamilies);
						if (copied != null)
						{
							treeViewFamilies.Nodes.Add(copied);
							treeFamilies = newTreeFamilies;
						}
						// The hidden TreeView is disposed after copying; the visible tree holds
						// only the new nodes made by DublicateNode.
						tempValues.Dispose();
					}
					treeViewFamilies.EndUpdate();
					// A non-empty map selects and expands the root and assigns icons. Otherwise
					// both the map and the visible tree are cleared.
					if (treeFamilies != null && treeFamilies.Count > 0)
					{
						treeViewFamilies.SelectedNode = treeViewFamilies.Nodes[0];
						treeViewFamilies.Nodes[0].Expand();
						CommonFunctions.SetImages(treeViewFamilies.Nodes[0]);
					}
					else
					{
						if (treeFamilies != null)
						{
							try
							{
								treeFamilies.Clear();
							}
							catch
							{
							}
						}
						try
						{
							treeViewFamilies.Nodes.Clear();
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the same tree as UpdateTree's family mode, one entry per family whose .rfa
		/// exists, with no type-parameter entries and no pruning of the configuration. It reloads
		/// from XMLFilePath unless onlyUpdate is set. It builds in a hidden TreeView, sorts, copies
		/// into treeViewFamilies and rekeys treeFamilies to the copied nodes.
		/// </summary>
		internal static void UpdateTreeOriginal(ref Families families, string XMLFilePath, ref Dictionary<TreeNode, List<oFamily>> treeFamilies, ref TreeView treeViewFamilies, ref int pathIndex, ref TreeNode parentNode, TreeConfigurationSettings cofiguration, bool onlyUpdate, Document doc)
		{
			if (!onlyUpdate)
			{
				if (families != null && families.OFamily != null && families.OFamily.Count > 0)
				{
					families.OFamily.Clear();
				}
				else if (families == null)
				{
					families = new Families();
				}
				families = Families.OpenFamiliesLibraryFromPath(XMLFilePath, true);
				if (!Ac.Gui.Forms.Progress.IsShown && !StartUp.ITXMenu)
				{
					Ac.Gui.Forms.Progress.Show(false);
				}
			}
			if (families != null && families.OFamily != null && families.OFamily.Count > 0)
			{
				if (!onlyUpdate)
				{
					families.OrderFamiliesByFolderParentName();
				}
				if (families != null && families.OFamily.Count > 0)
				{
					treeFamilies.Clear();
					treeViewFamilies.Nodes.Clear();
					treeViewFamilies.BeginUpdate();
					TreeView tempValues = new TreeView();
					TreeNode parent = tempValues.Nodes.Add(GlobalConstants.treeRootFamilies);
					int num = families.OFamily.Count;
					int i = 0;
					while (i < num)
					{
						oFamily tempFamily = families.OFamily[i];
						if (File.Exists(tempFamily.oPath))
						{
							TreeNode node = parent;
							int fields = 0;
							pathIndex = 0;
							string pathRoot = string.Empty;
							string[] pathToRoot = null;
							// Level building matches UpdateTree: one level per selected field,
							// with mlFolder repeated through j-- once per directory segment.
							for (int j = 0; j < cofiguration.TreeConfigurationFields.Count; j++)
							{
								if (cofiguration.TreeConfigurationFields[j].FilterFieldSelected)
								{
									TreeNode parentNode2 = null;
									object val = oFamily.GetValueByFilterName(cofiguration.TreeConfigurationFields[j].MlCode, tempFamily);
									if (cofiguration.TreeConfigurationFields[j].MlCode == "mlFolder" && string.IsNullOrEmpty(pathRoot) && pathToRoot == null)
									{
										CommonFunctions.ExtractPathPartsFromFamily(tempFamily.oPath, ref fields, ref pathRoot, ref pathToRoot);
									}
									if (cofiguration.TreeConfigurationFields[j].MlCode == "mlFolder")
									{
										val = pathToRoot[pathIndex];
										pathIndex++;
									}
									parentNode = null;
									string key = cofiguration.TreeConfigurationFields[j].MlCode;
									if (cofiguration.TreeConfigurationFields[j].MlCode == "mlFolder" && !string.IsNullOrEmpty(pathRoot))
									{
										key = key + "." + pathRoot;
										key = CommonFunctions.AddPathPartsForName(pathIndex, pathToRoot, key);
									}
									parentNode = CommonFunctions.SearchForNode(val, key, node);
									if (parentNode != null)
									{
										parentNode2 = parentNode;
									}
									if (parentNode2 == null)
									{
										if (val == null || string.IsNullOrEmpty(val.ToString()))
										{
											parentNode2 = CommonFunctions.SearchForNode("<Empty>", key, node);
											if (parentNode2 == null)
											{
												parentNode2 = node.Nodes.Add("<Empty>");
											}
										}
										else
										{
											parentNode2 = new TreeNode(val.ToString());
											if (cofiguration.TreeConfigurationFields[j].MlCode == "mlFolder")
											{
												parentNode2.Name = key;
											}
											node.Nodes.Add(parentNode2);
										}
										if (cofiguration.TreeConfigurationFields[j].MlCode == "mlFolder")
										{
											parentNode2.Tag = key;
										}
										else
										{
											parentNode2.Tag = cofiguration.TreeConfigurationFields[j].MlCode;
										}
									}
									node = parentNode2;
									if (cofiguration.TreeConfigurationFields[j].MlCode == "mlFolder" && pathIndex < fields)
									{
										j--;
									}
								}
							}
							if (!treeFamilies.ContainsKey(node))
							{
								treeFamilies.Add(node, new List<oFamily>());
							}
							treeFamilies[node].Add(tempFamily);
						}
						i++;
					}
					if (tempValues != null && tempValues.Nodes != null && tempValues.Nodes.Count > 0)
					{
						tempValues.Sort();
						Dictionary<TreeNode, List<oFamily>> newTreeFamilies = new Dictionary<TreeNode, List<oFamily>>();
						TreeNode copied = CommonFunctions.DublicateNode(tempValues.Nodes[0], treeFamilies, ref newTreeFamilies);
						if (copied != null)
						{
							treeViewFamilies.Nodes.Add(copied);
							treeFamilies = newTreeFamilies;
						}
						tempValues.Dispose();
					}
					treeViewFamilies.EndUpdate();
					if (treeFamilies != null && treeFamilies.Count > 0)
					{
						treeViewFamilies.SelectedNode = treeViewFamilies.Nodes[0];
						treeViewFamilies.Nodes[0].Expand();
						CommonFunctions.SetImages(treeViewFamilies.Nodes[0]);
					}
					else
					{
						if (treeFamilies != null)
						{
							try
							{
								treeFamilies.Clear();
							}
							catch
							{
							}
						}
						try
						{
							treeViewFamilies.Nodes.Clear();
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Recursively copies node and its children into new TreeNode objects with the same Text
		/// and Name, and the Tag as its string form. When a source node has families in
		/// treeFamilies, its copy gets the same families in treeFamiliesDublicated, so the returned
		/// tree and the new map stay in step. A freshly made node is never already a key, so each
		/// copy starts with an empty list.
		/// </summary>
		internal static TreeNode DublicateNode(TreeNode node, Dictionary<TreeNode, List<oFamily>> treeFamilies, ref Dictionary<TreeNode, List<oFamily>> treeFamiliesDublicated)
		{
			TreeNode newParent = new TreeNode(node.Text);
			newParent.Name = node.Name;
			if (node.Tag != null)
			{
				try
				{
					// Tags become strings, which is the form SearchForNode and SetImages read.
					newParent.Tag = node.Tag.ToString();
				}
				catch
				{
				}
			}
			try
			{
				if (treeFamilies.ContainsKey(node))
				{
					if (!treeFamiliesDublicated.ContainsKey(newParent))
					{
						treeFamiliesDublicated.Add(newParent, new List<oFamily>());
					}
					treeFamiliesDublicated[newParent].AddRange(treeFamilies[node]);
				}
			}
			catch
			{
			}
			if (node.Nodes != null && node.Nodes.Count > 0)
			{
				foreach (object childNode in node.Nodes)
				{
					TreeNode dublicateChildNode = CommonFunctions.DublicateNode((TreeNode)childNode, treeFamilies, ref treeFamiliesDublicated);
					newParent.Nodes.Add(dublicateChildNode);
				}
			}
			return newParent;
		}

		/// <summary>
		/// Appends the first pathIndex segments to name without separators. pathIndex 2 with
		/// segments Lib and Doors gives name + "LibDoors".
		/// </summary>
		private static string AddPathPartsForName(int pathIndex, string[] pathToRoot, string name)
		{
			for (int idx = 0; idx < pathIndex; idx++)
			{
				name += pathToRoot[idx];
			}
			return name;
		}

		/// <summary>
		/// Splits the family's directory below its root into segments. For D:\Lib\Doors\x.rfa,
		/// pathRoot is D:\, the segments are Lib and Doors, and pathLenght is 2. A family directly
		/// in the root gives one empty segment, which the tree builders show as &lt;Empty&gt;.
		/// </summary>
		private static void ExtractPathPartsFromFamily(string familyPath, ref int pathLenght, ref string pathRoot, ref string[] pathToRoot)
		{
			pathRoot = Path.GetPathRoot(Path.GetDirectoryName(familyPath));
			string basePath = Path.GetDirectoryName(familyPath).Replace(pathRoot, "");
			// A root that does not end in a separator, such as a UNC share root, leaves a leading
			// backslash here that would otherwise yield an empty first segment.
			if (basePath.StartsWith("\\"))
			{
				basePath = basePath.Substring(1);
			}
			pathToRoot = basePath.Split(new char[]
			{
				'\\'
			});
			pathLenght = pathToRoot.Length;
		}

		/// <summary>
		/// Searches depth-first, children before the node itself, for a node whose Text equals
		/// value and whose Tag equals mlCode. The first match in child order wins, and node itself
		/// is also a candidate.
		/// </summary>
		internal static TreeNode SearchForNode(object value, string mlCode, TreeNode node)
		{
			TreeNode foundNode = null;
			foreach (object obj in node.Nodes)
			{
				TreeNode newNode = (TreeNode)obj;
				TreeNode tempFoundNode = CommonFunctions.SearchForNode(value, mlCode, newNode);
				if (tempFoundNode != null)
				{
					return tempFoundNode;
				}
			}
			// Equals(value, node.Text) is only true when value is a string with the same
			// characters. A non-string or null value never matches an existing node.
			if (Equals(value, node.Text) && mlCode.Equals(node.Tag))
			{
				if (mlCode.StartsWith("mlFolder"))
				{
					if (node.Tag.ToString() == mlCode)
					{
						foundNode = node;
					}
				}
				else
				{
					foundNode = node;
				}
			}
			return foundNode;
		}

		/// <summary>
		/// Children are handled first. Nodes with no tag or a tag starting with mlFolder, such as
		/// the root and folder levels, get image 0; all other nodes get image 1.
		/// </summary>
		internal static void SetImages(TreeNode rootNode)
		{
			foreach (object obj in rootNode.Nodes)
			{
				TreeNode node = (TreeNode)obj;
				CommonFunctions.SetImages(node);
			}
			if (rootNode.Tag == null || (rootNode.Tag != null && rootNode.Tag.ToString().StartsWith("mlFolder")))
			{
				rootNode.ImageIndex = 0;
			}
			else if (rootNode.Tag != null && !rootNode.Tag.ToString().StartsWith("mlFolder"))
			{
				rootNode.ImageIndex = 1;
			}
		}

		/// <summary>
		/// Fills parametersDT with the parameters of the type selected in comboBoxType, sorted by
		/// name with AlphanumComparatorIvariantCultureInfo. It then binds the table to the grid and
		/// colours it. The table is cleared first every time, but binding and colouring happen only
		/// when the selected type has parameters.
		/// </summary>
		internal static void PopulateDataGridView(ref DataTable parametersDT, ComboBox comboBoxType, Dictionary<string, List<ParameterData>> CurrentFamilyTypesParameters, DataGridView dataGridViewParameters, bool FamilyReloadMode)
		{
			parametersDT.Rows.Clear();
			string currentType = string.Empty;
			// With an empty combo box, currentType stays empty and no rows are added.
			if (comboBoxType.Items.Count > 0)
			{
				currentType = comboBoxType.SelectedItem.ToString();
			}
			if (CurrentFamilyTypesParameters.ContainsKey(currentType) && !string.IsNullOrEmpty(currentType) && CurrentFamilyTypesParameters[currentType].Count > 0)
			{
				foreach (ParameterData parameter in CurrentFamilyTypesParameters[currentType].OrderBy((ParameterData x) => x.ParameterName, new AlphanumComparatorIvariantCultureInfo<string>()).ToList<ParameterData>())
				{
					DataRow row = parametersDT.NewRow();
					row["tdParameterName"] = parameter.ParameterName;
					row["tdParameterGroup"] = parameter.ParameterGroup;
					try
					{
						// Number parameters show ParameterApiValue's string form and other types
						// the stored display string. If reading the Number value throws, the
						// display string is used instead.
						if (parameter.BuiltInParameterType == Autodesk.Revit.DB.ParameterType.Number)
						{
							row["tdParameterValue"] = parameter.ParameterApiValue.ToString();
						}
						else
						{
							row["tdParameterValue"] = parameter.ParameterValue;
						}
					}
					catch
					{
						row["tdParameterValue"] = parameter.ParameterValue;
					}
					row["tdParameterFormula"] = parameter.Formula;
					row["tdParameterType"] = parameter.ParameterType;
					row["tdParameterUnits"] = parameter.ParameterUnits;
					row["hidIsInstance"] = parameter.ParameterIsInstance;
					row["hidIsShared"] = parameter.isShared;
					row["hidComparisionResult"] = parameter.comparisionResult;
					parametersDT.Rows.Add(row);
				}
			}
			if (CurrentFamilyTypesParameters.ContainsKey(currentType) && !string.IsNullOrEmpty(currentType) && CurrentFamilyTypesParameters[currentType].Count > 0)
			{
				dataGridViewParameters.DataSource = parametersDT;
				CommonFunctions.ColorInstanceParameters(dataGridViewParameters, FamilyReloadMode);
			}
		}

		/// <summary>
		/// Sets localized headers, hides the three hid columns and colours cells row by row. A
		/// non-instance parameter's value cell turns dark grey, and a shared parameter's name cell
		/// gets Color_sharedParameter. In FamilyReloadMode, rows with a comparison result get
		/// Color_missingParameter: on all six visible cells when the parameter was not found,
		/// otherwise only on the cells tied to a differing property.
		/// </summary>
		internal static void ColorInstanceParameters(DataGridView dataGridViewParameters, bool FamilyReloadMode)
		{
			if (dataGridViewParameters != null && dataGridViewParameters.RowCount > 0)
			{
				dataGridViewParameters.Columns["tdParameterName"].HeaderText = Ac.Mui.Localization.GetString("columnHeaderParameterName");
				dataGridViewParameters.Columns["tdParameterValue"].HeaderText = Ac.Mui.Localization.GetString("columnHeaderParameterValue");
				dataGridViewParameters.Columns["tdParameterFormula"].HeaderText = Ac.Mui.Localization.GetString("columnHeaderFormula");
				dataGridViewParameters.Columns["tdParameterGroup"].HeaderText = Ac.Mui.Localization.GetString("columnHeaderParameterGroup");
				dataGridViewParameters.Columns["tdParameterUnits"].HeaderText = Ac.Mui.Localization.GetString("columnHeaderParameterUnits");
				dataGridViewParameters.Columns["tdParameterType"].HeaderText = Ac.Mui.Localization.GetString("columnHeaderParameterType");
				dataGridViewParameters.Columns["hidIsInstance"].Visible = false;
				dataGridViewParameters.Columns["hidIsShared"].Visible = false;
				dataGridViewParameters.Columns["hidComparisionResult"].Visible = false;
			}
			if (dataGridViewParameters != null && dataGridViewParameters.RowCount > 0)
			{
				for (int i = 0; i < dataGridViewParameters.Rows.Count; i++)
				{
					try
					{
						// The bool casts throw on DBNull or non-bool cells. Each check has its own
						// try, so one bad cell does not stop the rest of the row.
						if (!(bool)dataGridViewParameters.Rows[i].Cells["hidIsInstance"].Value)
						{
							dataGridViewParameters.Rows[i].Cells["tdParameterValue"].Style.BackColor = System.Drawing.Color.DarkGray;
						}
					}
					catch
					{
					}
					try
					{
						if ((bool)dataGridViewParameters.Rows[i].Cells["hidIsShared"].Value)
						{
							dataGridViewParameters.Rows[i].Cells["tdParameterName"].Style.BackColor = GlobalConstants.Color_sharedParameter;
						}
					}
					catch
					{
					}
					// A DBNull cell means no comparison result is stored, and it skips the reload
					// colouring for that row.
					if (FamilyReloadMode && !(dataGridViewParameters.Rows[i].Cells["hidComparisionResult"].Value is DBNull))
					{
						try
						{
							FamilyComparisionResult comparisionResult = (FamilyComparisionResult)dataGridViewParameters.Rows[i].Cells["hidComparisionResult"].Value;
							if (comparisionResult != null)
							{
								if (comparisionResult.differentParameterNotFound)
								{
									// A parameter missing from the compared family colours all six
									// visible cells.
									dataGridViewParameters.Rows[i].Cells["tdParameterName"].Style.BackColor = GlobalConstants.Color_missingParameter;
									dataGridViewParameters.Rows[i].Cells["tdParameterValue"].Style.BackColor = GlobalConstants.Color_missingParameter;
									dataGridViewParameters.Rows[i].Cells["tdParameterFormula"].Style.BackColor = GlobalConstants.Color_missingParameter;
									dataGridViewParameters.Rows[i].Cells["tdParameterGroup"].Style.BackColor = GlobalConstants.Color_missingParameter;
									dataGridViewParameters.Rows[i].Cells["tdParameterUnits"].Style.BackColor = GlobalConstants.Color_missingParameter;
									dataGridViewParameters.Rows[i].Cells["tdParameterType"].Style.BackColor = GlobalConstants.Color_missingParameter;
								}
								else
								{
									// A change in instance or shared status marks the value cell,
									// and a shared change also marks the name cell.
									if (comparisionResult.differentIsInstance || comparisionResult.differentIsShared)
									{
										dataGridViewParameters.Rows[i].Cells["tdParameterValue"].Style.BackColor = GlobalConstants.Color_missingParameter;
									}
									if (comparisionResult.differentIsShared)
									{
										dataGridViewParameters.Rows[i].Cells["tdParameterName"].Style.BackColor = GlobalConstants.Color_missingParameter;
									}
									if (comparisionResult.differentParameterGroup)
									{
										dataGridViewParameters.Rows[i].Cells["tdParameterGroup"].Style.BackColor = GlobalConstants.Color_missingParameter;
									}
									if (comparisionResult.differentParameterType)
									{
										dataGridViewParameters.Rows[i].Cells["tdParameterType"].Style.BackColor = GlobalConstants.Color_missingParameter;
									}
								}
							}
						}
						catch
						{
						}
					}
				}
			}
		}
	}
}
