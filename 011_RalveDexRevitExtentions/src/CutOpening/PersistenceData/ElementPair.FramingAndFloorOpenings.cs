using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.CutOpening.Interfaces;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.CreateElementUtils;
using RalveDex.Geometry;
using RalveDex.Utilities;
using RalveDex.Revit.UnitUtilities;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
	/// <summary>
	/// Cutting element pair information
	/// </summary>
	public partial class ElementPair : IPair
	{
		/// <summary>
		/// Update structural element
		/// </summary>
		/// <param name="cutDocumentManager">Cut Document Manager</param>
		private void UpdateStructuralPair(CutDocumentManager cutDocumentManager)
		{
			// A missing cutting element or any delete state removes the opening. The state is
			// forced to Delete so the pair is treated as removed.
			if (CuttingElement.oElement == null || PairStateType == ElementChangeType.Delete ||
				PairStateType == ElementChangeType.DeletedLinkedWindow ||
				PairStateType == ElementChangeType.DeletedLinkedFileInstance)
			{
				DocumentUtils.DeleteElement(oElement);
				PairStateType = ElementChangeType.Delete;
				return;
			}

			UpdateStructuralOpening(cutDocumentManager);
		}

		/// <summary>
		/// Update structural opening
		/// </summary>
		/// <param name="cutDocumentManager">Cut Document Manager</param>
		private void UpdateStructuralOpening(CutDocumentManager cutDocumentManager)
		{
			try
			{
				switch (PairStateType)
				{
					case ElementChangeType.ChangePosition:
						//Just fix posistion according to host 
						FixPosition(cutDocumentManager);
						break;
					case ElementChangeType.ChangeDimension:
						//fix dimention in opening.
						FixDimension(oElement, CuttingElement.oElement);
						break;
					case ElementChangeType.ChangePositionSize:
						//First fix size and after possition.
						FixDimension(oElement, CuttingElement.oElement);
						FixPosition(cutDocumentManager);
						break;
					case ElementChangeType.RepairingNotValidType:
						// The symbol is read before the instance is deleted. If there is no
						// symbol, the opening is left as it is.
						FamilySymbol fsymbol = (oElement as FamilyInstance).Symbol;
						if (fsymbol == null)
						{
							break;
						}

						DocumentUtils.DeleteElement(oElement);
						// Cleared so that if re-insertion fails, the pair does not keep the
						// deleted element.
						oElement = null;
						try
						{
							string messageType = "";
							oElement = InsertStructuralOpening(cutDocumentManager, fsymbol, ref messageType);
							if (oElement != null)
							{
								//Update profile information
								GUID = oElement.UniqueId;
								FamilyAndType = ElementInfoUtils.GetFamilyAndTypeName(oElement, true);
								Id = oElement.Id.IntegerValue;

								//Host element
								ElementExtentions.ElementInfoCS hostData = ElementExtentions.ElementInfoCS.GetHostData(oElement);
								if (hostData != null)
								{
									if (hostData.HostElement != null)
									{
										// The host is replaced only if the pair already held a
										// live host element.
										if (HostElement.oElement != null)
										{
											HostElement = new HostElement(hostData.HostElement);
										}
									}
								}
							}
						}
						catch { }
						break;
					default:
						break;
				}
			}
			catch { }
		}

		#region FixPossition
		private bool FixPosition(CutDocumentManager cutDocumentManager)
		{
			bool changeWasDone = false;
			try
			{
				Instance rvtInstance = null;
				// A cutting element from a linked file has its location in link coordinates. The
				// link instance transform maps it into this document.
				if (!String.IsNullOrWhiteSpace(CuttingElement.LinkedDocInstancesGUID))
				{
					rvtInstance = cutDocumentManager.GetRVTInstanceForCuttingElement(this) as Instance;
					if (rvtInstance == null)
					{
						// Without its link instance the pair is marked DeletedLinkedFileInstance.
						// The point below is then used untransformed in this pass.
						PairStateType = ElementChangeType.DeletedLinkedFileInstance;
					}
				}

				XYZ PointOfCuttingElement = Geometry.LocationUtils.GetLocationPointPoint(CuttingElement.oElement);
				XYZ pointOfCuttingElement = (rvtInstance != null) ? rvtInstance.GetTransform().OfPoint(PointOfCuttingElement) : PointOfCuttingElement;

				XYZ newPointTransform;
				// The opening is moved only when IsValidPosition rejects the current place. The
				// result is true only if the move succeeded.
				if (!IsValidPosition(this.oElement, pointOfCuttingElement, this.HostElement.oElement as Wall, out newPointTransform))
				{
					if (TransformationUtils.MoveElement(this.oElement, newPointTransform, true))
					{
						changeWasDone = true;
					}
				}
			}
			catch
			{
			}
			return changeWasDone;
		}
		private bool FixDimension(Element opening, Element window)
		{
			double w_window = 0, h_window = 0;
			// Both sizes are read the same way, so the tolerance comparison below compares like
			// with like.
			CommonOpening.GetDimensions(window, ref w_window, ref h_window, opening.Document);

			double w_opening = 0, h_opening = 0;
			CommonOpening.GetDimensions(opening, ref w_opening, ref h_opening, opening.Document);

			FamilySymbol oFamilySymbol = null;

			//1. If opening is not parameters opening just change type, no meter what happened
			if (!CommonOpening.IsDimensionsTypeParam((opening as FamilyInstance).Symbol))
			{
				oFamilySymbol = (opening as FamilyInstance).Symbol;
				// Window sizes are converted to API units before being written to parameters.
				double w_window_api = UnitUtilities.MyUnit.CovertToAPI(w_window, opening.Document, UnitType.UT_Length);
				double h_window_api = UnitUtilities.MyUnit.CovertToAPI(h_window, opening.Document, UnitType.UT_Length);

				//Set only height and width parameters cause they are default parameters in specihic opening family, 
				//other types of parameters should stay as they were defined in family surface
				//no matter that families are hard type dependede.
				ParameterUtils.SetParameterValue(opening, BuiltInParameter.CASEWORK_HEIGHT, h_window_api);
				ParameterUtils.SetParameterValue(opening, BuiltInParameter.CASEWORK_HEIGHT, h_window_api);
				ParameterUtils.SetParameterValue(opening, BuiltInParameter.CASEWORK_WIDTH, w_window_api);
				ParameterUtils.SetParameterValue(opening, BuiltInParameter.CASEWORK_DEPTH, w_window_api);

				return true;
			}

			//2. If dimention are already the same, leave this element in peace!
			if (RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(w_window, w_opening) &&
				RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(h_window, h_opening))
				return true;



			//3. Find corresponding family type
			oFamilySymbol = CommonOpening.FindFamilySymbolInFamily((opening as FamilyInstance).Symbol.Family, w_window, h_window, opening.Document);

			//Create new type
			if (oFamilySymbol == null)
			{
				string messageType = "";
				CommonOpening.CreateNewType(opening.Document, (opening as FamilyInstance).Symbol,
					null, ref messageType, window, w_window, h_window, ref oFamilySymbol);
			}
			if (oFamilySymbol != null)
			{
				try
				{
					// Regenerate before ChangeTypeId so a type created just above can be used. Any
					// failure returns false.
					opening.Document.Regenerate();
					opening.ChangeTypeId(oFamilySymbol.Id);
					return true;
				}
				catch { }
			}
			return false;
		}
		#endregion

		#region UpdateStructuralFraming
		/// <summary>
		/// Add structural opening in framing
		/// </summary>
		/// <param name="uiApp">UI application</param>
		public void AddOpeningInStructuralFraming(UIApplication uiApp)
		{
			try
			{
				var beamLocationLine = CuttingElement.LocationLine.GetGeometryLine();

				//If opening or cutting element is parallel beamLocationLine then element colinearity detecting don't work because beamelements locationline sometimes
				//have different direction from opening or cutting element locationline
				bool isColinear = BeamUtils.CheckLocationLineColinearityWithBeamLocationLine(beamLocationLine, HostElement.oElement);
				if (!isColinear)
				{
					var intersectingPoints = new List<XYZ>();
					var intersectingFaces = new List<Tuple<Autodesk.Revit.DB.Face, Transform>>();
					BeamUtils.GetOuterIntersectionDataFromBeam(uiApp, HostElement.oElement, beamLocationLine,
						ref intersectingPoints, ref intersectingFaces);
					// With no hits, or only one point and one face, the line is treated as too
					// short. It is lengthened by 33 at both ends and intersected again.
					if ((CollectionUtils.IsNullOrEmptyIList(intersectingPoints)
						&& CollectionUtils.IsNullOrEmptyIList(intersectingFaces))
						|| (intersectingPoints.Count == 1 && intersectingFaces.Count == 1))
					{
						beamLocationLine = Geometry.LineUtils.LengthenLine(beamLocationLine, 33, 33);
						BeamUtils.GetOuterIntersectionDataFromBeam(uiApp, HostElement.oElement, beamLocationLine,
							ref intersectingPoints, ref intersectingFaces);
					}

					// An opening is placed only when the line gives exactly two points and two
					// faces, one entry and one exit.
					if (intersectingPoints != null && intersectingPoints.Count == 2 &&
						intersectingFaces != null && intersectingFaces.Count == 2)
					{
						AddOpeningInStructuralFraming(uiApp, intersectingPoints, intersectingFaces);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Add structural opening in framing beam
		/// </summary>
		/// <param name="uiApp"></param>
		/// <param name="intersectingPoints"></param>
		/// <param name="intersectingFaces"></param>
		/// <param name="dummyCalulate"></param>
		private void AddOpeningInStructuralFraming(UIApplication uiApp, List<XYZ> intersectingPoints,
			List<Tuple<Autodesk.Revit.DB.Face, Transform>> intersectingFaces, bool dummyCalulate = false)
		{
			try
			{
				XYZ transitionVector = null;
				double horizontal_delta = 0;
				double hostThickness = 0;
				double object_width = 0;
				double object_height = 0;
				double vertical_d = 0;
				double horizontal_d = 0;

				//Get host thickness and values needed for dimentions calculation
				PrecalculateInitialDimmensionsData(uiApp, intersectingPoints, intersectingFaces, ref transitionVector,
					ref object_width, ref object_height, ref hostThickness, ref horizontal_d, 
					ref vertical_d, ref horizontal_delta);

				//In framing we should decide if round openign should be replaced by rectangular
				DefineIfRoundOpeningShouldBeReplacedByRectangular(horizontal_delta, vertical_d, ref object_width);


				FamilySymbol oFamilySymbol = CutDocumentManager.GetOpeningSymbolByOpeningShape(
					uiApp.ActiveUIDocument.Document, CurrentElementForm);
				if (oFamilySymbol != null)
				{
					//Get corresponding face point
					var intersectingPointForOpeningInsertion = intersectingPoints[0];
					if (OpeningStatus == OpeningType.Exported)
					{
						intersectingPointForOpeningInsertion = InsertedPoint.GetXYZ();
					}
					CalculatedInsertPoint = new ElementUtils.StorageClasses.XYZPoint(intersectingPointForOpeningInsertion);
					// With dummyCalulate nothing is inserted. Dimensions are still written if the
					// pair already holds an element.
					if (!dummyCalulate)
					{
						oElement = InsertOpeningFaceBasedOpening(uiApp, intersectingFaces[0].Item1, oFamilySymbol,
							intersectingPointForOpeningInsertion, transitionVector);
					}

					if (oElement != null)
					{
						SetOpeningDimmensionsInFraming(object_width, object_height, vertical_d, horizontal_delta, 
							hostThickness);

						CorrectOpeningsPossition(uiApp, transitionVector);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Inserting opening in framing
		/// </summary>
		/// <param name="uiApp"></param>
		/// <param name="face"></param>
		/// <param name="oFamilySymbol"></param>
		/// <param name="insertionPoint"></param>
		/// <param name="transitionVector"></param>
		/// <returns></returns>
		private FamilyInstance InsertOpeningFaceBasedOpening(UIApplication uiApp, Autodesk.Revit.DB.Face face,
			FamilySymbol oFamilySymbol, XYZ insertionPoint, XYZ transitionVector)
		{
			FamilyInstance fInst = null;
			XYZ globalY = new XYZ(0, 0, 0);

			Reference refFace = face.Reference;
			if (refFace == null)
			{
				fInst = CreateFamilyInstanceUtils.NewFamilyInstance(uiApp.ActiveUIDocument.Document,
					face, insertionPoint, globalY, oFamilySymbol as FamilySymbol);
			}
			else
			{
				fInst = CreateFamilyInstanceUtils.NewFamilyInstance(uiApp.ActiveUIDocument.Document,
					refFace, insertionPoint, globalY, oFamilySymbol as FamilySymbol);
			}

			uiApp.ActiveUIDocument.Document.Regenerate();
			return fInst;
		}

		/// <summary>
		/// Precalculate dimentions, needed for opening 
		/// </summary>
		/// <param name="uiApp"></param>
		/// <param name="intersectingPoints"></param>
		/// <param name="intersectingFaces"></param>
		/// <param name="transitionVector"></param>
		/// <param name="object_width"></param>
		/// <param name="object_height"></param>
		/// <param name="hostThickness"></param>
		/// <param name="horizontal_d"></param>
		/// <param name="vertical_d"></param>
		/// <param name="horizontal_delta"></param>
		private void PrecalculateInitialDimmensionsData(UIApplication uiApp, List<XYZ> intersectingPoints,
			List<Tuple<Autodesk.Revit.DB.Face,Transform>> intersectingFaces, ref XYZ transitionVector,
			ref double object_width, ref double object_height, ref double hostThickness, ref double horizontal_d, 
			ref double vertical_d, ref double horizontal_delta)
		{
			XYZ l0 = intersectingPoints[0];
			XYZ l1 = intersectingPoints[1];
			//Get host thickness
			XYZ fitstFaceNormal = null;
			XYZ topPlanarFaceOriginOfHost = null;
			XYZ bottomPlanarFaceOriginOfHost = null;
			CommonForPROandSimple.ExtractTopBottomFacesForPlaneCreation(intersectingFaces,
				ref fitstFaceNormal, ref topPlanarFaceOriginOfHost, ref bottomPlanarFaceOriginOfHost);

			if (topPlanarFaceOriginOfHost != null && bottomPlanarFaceOriginOfHost != null)
			{
				try
				{
					//Knowing normal and location face can be defined
					var topPlaneHostElement = PlaneUtils.NewPlane(fitstFaceNormal, topPlanarFaceOriginOfHost);
					var bottomPlaneHostElement = PlaneUtils.NewPlane(fitstFaceNormal, bottomPlanarFaceOriginOfHost);

					if (bottomPlaneHostElement != null)
					{
						XYZ pr_point = ProjectionUtils.PointProjectionOnPlane(bottomPlaneHostElement,
							intersectingPoints[0]);
						if (pr_point != null)
						{
							XYZ midPoint = Geometry.ProjectionUtils.PointProjectionOnPlane(topPlaneHostElement,
								PointUtils.GetMiddlePoint(l0, l1));
							// The offset from l0 to the mid point is kept only when it exceeds
							// 0.001. Otherwise transitionVector stays as passed in.
							if (midPoint != null && midPoint.DistanceTo(l0) > 0.001)
							{
								transitionVector = midPoint - l0;
							}

							//Thickes of host
							hostThickness = pr_point.DistanceTo(l0);
							// Half sizes are used throughout as radius-like values.
							object_height = Dimentions.Dim1 / 2;
							object_width = Dimentions.Dim2 / 2;
							if (ElementForm == OpeningShape.Rectangle && CurrentElementForm == OpeningShape.Round)
							{
								// A rectangular element cut by a round opening needs the
								// circumscribed circle. For example, ActualDim1 0.6 and Dim2 0.8
								// give halves of 0.3 and 0.4, so the radius is 0.5.
								object_width = Math.Sqrt(Math.Pow(Dimentions.ActualDim1 / 2, 2) + Math.Pow(Dimentions.Dim2 / 2, 2));
								object_height = object_width;
							}
							// Defined sizes override every value computed from the element.
							if (OpeningDimensionsType == OpeningSizeType.DefinedSize)
							{
								if (CurrentElementForm == OpeningShape.Round)
								{
									object_height = OpeningDiameterConst / 2;
									object_width = OpeningDiameterConst / 2;
								}
								else
								{
									object_height = OpeningHeightConst / 2;
									object_width = OpeningWidthConst / 2;
								}
							}
							// Rotation happens before the plan and vertical distances are taken,
							// so those distances use the rotated points.
							RotatePointsOfIntersectionIfNormalOfPlaneIsRotated(HostElement.oElement,
								ref l0, ref l1, fitstFaceNormal);

							//Horizontal distance
							XYZ p1 = new XYZ(l0.X, l0.Y, 0);
							XYZ p2 = new XYZ(l1.X, l1.Y, 0);
							// Plan distance ignores Z; the vertical distance below uses only Z.
							horizontal_d = p1.DistanceTo(p2);
							//Vertical distance
							p1 = new XYZ(0, 0, l0.Z);
							p2 = new XYZ(0, 0, l1.Z);
							vertical_d = p1.DistanceTo(p2);

							//Needed for x location calculation
							horizontal_delta = 0;
							// horizontal_delta is the plan run beyond the host thickness. For
							// example, horizontal_d 5 and thickness 3 give 4. It stays 0 unless
							// horizontal_d exceeds the thickness by more than 0.001, which also
							// keeps the square root argument positive.
							if (horizontal_d - hostThickness > 0.001)
							{
								horizontal_delta = Math.Sqrt(Math.Pow(horizontal_d, 2) - Math.Pow(hostThickness, 2));
							}
						}
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Rotate points of intersection, if normal of plane is rotated
		/// </summary>
		/// <param name="beam"></param>
		/// <param name="l0"></param>
		/// <param name="l1"></param>
		/// <param name="insertionFaceNormal"></param>
		private void RotatePointsOfIntersectionIfNormalOfPlaneIsRotated(Element beam, ref XYZ l0, ref XYZ l1, XYZ insertionFaceNormal)
		{
			XYZ vectorToCompareAngle = new XYZ(insertionFaceNormal.X, insertionFaceNormal.Y, 0);
			// This is the angle between the vector and its XY projection, which is its tilt from
			// horizontal. At 0.0001 or less the points are left unchanged.
			double angle = insertionFaceNormal.AngleTo(vectorToCompareAngle);
			if (angle > 0.0001)
			{
				XYZ middlePoint = PointUtils.GetMiddlePoint(l0, l1);
				XYZ beamLocationLineVector = BeamUtils.GetBeamLocationLineVector(beam);
				l0 = TransformUtils.GetPointRotated(l0, middlePoint, beamLocationLineVector, angle);
				l1 = TransformUtils.GetPointRotated(l1, middlePoint, beamLocationLineVector, angle);
			}
		}

		/// <summary>
		/// If round opening should be replace by rectangular
		/// </summary>
		/// <param name="horizontal_delta"></param>
		/// <param name="vertical_d"></param>
		/// <param name="object_width"></param>
		private void DefineIfRoundOpeningShouldBeReplacedByRectangular(double horizontal_delta, double vertical_d, ref double object_width)
		{
			//vertical d define projection only if beam changed his height 
			if (horizontal_delta > 0.001 || vertical_d > 0.001)
			{
				if (CurrentElementForm == OpeningShape.Round && CurrentElementForm == OpeningShape.Round)
				{
					object_width = Dimentions.ActualDim1 / 2;
				}
			}
		}

		/// <summary>
		/// Set opening dimmentions and recalculate it
		/// </summary>
		/// <param name="object_width"></param>
		/// <param name="object_height"></param>
		/// <param name="vertical_d"></param>
		/// <param name="horizontal_delta"></param>
		/// <param name="hostThickness"></param>
		private void SetOpeningDimmensionsInFraming(double object_width, double object_height, double vertical_d, double horizontal_delta, double hostThickness)
		{
			switch (CurrentElementForm)
			{
				case OpeningShape.Round:
					double newOpeningWidth = 0;
					double newOpeningHeight = 0;
					CommonForPROandSimple.GetWHRecalculated(object_width, object_height, horizontal_delta,
						vertical_d, hostThickness, out newOpeningWidth, out newOpeningHeight);
					if (oElement != null)
					{
						Parameter x = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.D_ParameterName);
						if (x != null)
						{
							if (x.StorageType == StorageType.Double)
							{
								if (ElementForm == OpeningShape.Rectangle)
								{
									// Exported openings reuse stored sizes. Other openings get
									// computed sizes, which are also recorded in
									// InsertedDimentions.
									if (OpeningStatus == OpeningType.Exported)
									{
										x.Set(InsertedDimentions.Dim1);
									}
									else
									{
										//Define which parameter is bigger
										double x_param = Math.Max(newOpeningWidth, newOpeningHeight);
										x.Set(x_param);
										if (InsertedDimentions == null)
											InsertedDimentions = new DimensionsInfo();
										InsertedDimentions.Dim1 = x_param;
									}
								}
								else
								{
									double x_param = Math.Max(newOpeningWidth, newOpeningHeight);
									if (OpeningStatus == OpeningType.Exported)
									{
										x_param = Math.Max(InsertedDimentions.Dim1, InsertedDimentions.Dim2);
									}
									x.Set(x_param);
									if (InsertedDimentions == null)
										InsertedDimentions = new DimensionsInfo();
									InsertedDimentions.Dim1 = x_param;
								}
							}
						}
					}
					else
					{
						// Without an element the size is only recorded, not written.
						double x_param = 0;
						if (ElementForm == OpeningShape.Rectangle)
						{
							x_param = Math.Max(newOpeningWidth, newOpeningHeight);
						}
						else
						{
							x_param = Dimentions.Dim1;
						}
						if (InsertedDimentions == null)
							InsertedDimentions = new DimensionsInfo();
						InsertedDimentions.Dim1 = x_param;
					}
					break;
				case OpeningShape.Rectangle:
					if (ElementForm == OpeningShape.Round)
					{
						// A round element in a rectangular opening uses the height half for both
						// sides, giving a square.
						object_width = object_height;
					}

					// The slant across the thickness widens the half width. For example,
					// object_width 0.5, horizontal_delta 0.3 and hostThickness 0.3 give widthDown
					// 0.5 and width about 0.707.
					double widthDown = (object_width * horizontal_delta) / hostThickness;
					double width = Math.Sqrt(Math.Pow(object_width, 2) + Math.Pow(widthDown, 2));

					double height = 0;
					double heightDown = (object_height * vertical_d) / hostThickness;
					// Height is widened only when the beam changes height by more than 0.001.
					if (vertical_d > 0.001)
					{
						height = Math.Sqrt(Math.Pow(object_height, 2) + Math.Pow(heightDown, 2));
					}
					else
					{
						height = object_height;
					}

					//Over wall
					if (oElement != null)
					{
						Parameter y = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.b_ParameterName);
						if (y != null)
						{
							if (y.StorageType == StorageType.Double)
							{
								if (OpeningStatus == OpeningType.Exported)
								{
									y.Set(InsertedDimentions.Dim2);
								}
								else
								{
									//If i set width , sign shows that openings width will be normal, not associative wizh wall thickness
									double dis_b = width * 2 + horizontal_delta;
									y.Set(dis_b);
									if (InsertedDimentions == null)
										InsertedDimentions = new DimensionsInfo();
									InsertedDimentions.Dim2 = dis_b;
								}
							}
						}
					}
					else
					{
						//If i set width , sign shows that openings width will be normal, not associative wizh wall thickness
						double dis_b = width * 2 + horizontal_delta;
						if (InsertedDimentions == null)
							InsertedDimentions = new DimensionsInfo();
						InsertedDimentions.Dim2 = dis_b;
					}

					//Vertical coordinate - in this plugin height
					if (oElement != null)
					{
						Parameter z = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.h_ParameterName);
						if (z != null)
						{
							if (z.StorageType == StorageType.Double)
							{
								if (OpeningStatus == OpeningType.Exported)
								{
									z.Set(InsertedDimentions.Dim1);
								}
								else
								{
									//If i set width , sign shows that openings width will be normal, not associative wizh wall thickness
									double dis_h = height * 2 + vertical_d;
									z.Set(dis_h);
									if (InsertedDimentions == null)
										InsertedDimentions = new DimensionsInfo();
									InsertedDimentions.Dim1 = dis_h;
								}
							}
						}
					}
					else
					{
						double dis_h = height * 2 + vertical_d;
						if (InsertedDimentions == null)
							InsertedDimentions = new DimensionsInfo();
						InsertedDimentions.Dim1 = dis_h;
					}
					break;
			}

			//Depth
			if (oElement != null)
			{
				Parameter depth = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_Depth);
				if (depth != null)
				{
					// Opening depth always equals host thickness, including for exported openings.
					double settedDepth = hostThickness;
					depth.Set(settedDepth);
				}
			}
		}

		#endregion

		#region UpdateStructuralFloorCeilingRoof
		/// <summary>
		/// Add openings in floor ceiling or roof
		/// </summary>
		/// <param name="uiApp">UI Application</param>
		private void AddOpeningInFloorCeilingRoof(UIApplication uiApp)
		{
			try
			{
				List<Autodesk.Revit.DB.Face> faces = new List<Autodesk.Revit.DB.Face>();
				List<XYZ> intersectPoints = new List<XYZ>();

				FindIntersectionPointAndFaces(uiApp, ref faces, ref intersectPoints);

				//Now lets insert object
				if (intersectPoints != null && intersectPoints.Count == 2 || OpeningStatus == OpeningType.Exported)
				{
					var planarFaces = faces[0] as Autodesk.Revit.DB.PlanarFace;
					XYZ faceNormal = new XYZ();
					CylindricalFace cylindricalFace = null;

					// The normal comes from a planar face, or from a cylindrical face at UV
					// origin. Any other face leaves it as a zero vector.
					if (planarFaces == null)
					{
						cylindricalFace = faces[0] as CylindricalFace;
						if (cylindricalFace != null)
						{
							faceNormal = cylindricalFace.ComputeNormal(new UV());
						}
					}
					if (planarFaces != null)
					{
						faceNormal = planarFaces.FaceNormal;
					}
					Autodesk.Revit.DB.Face insertionFace = faces[0];

					//Recalculate it if it is not Full interference
					XYZ insertPoint = (intersectPoints[0] + intersectPoints[1]) / 2;
					FullIntersect = RecalculateInsertionPointAndFaceForNotFullIntersection(faces, intersectPoints,
						ref insertPoint, ref insertionFace);

					//One more time veryfi inserting point
					XYZ insertedPoint = Geometry.ProjectionUtils.GetPointProjected(insertionFace, insertPoint);
					if (insertedPoint != null)
						insertPoint = insertedPoint;

					//Calculating point info
					Autodesk.Revit.DB.Face neededFace = CommonForPROandSimple.GetPointAndFaceForRoofFloor(faces, intersectPoints, ref insertPoint);
					if (neededFace != null)
					{
						if ((neededFace as Autodesk.Revit.DB.PlanarFace) != null)
						{
							faceNormal = (neededFace as Autodesk.Revit.DB.PlanarFace).FaceNormal;
						}
					}

					var oFamilySymbol = CutDocumentManager.GetOpeningSymbolByOpeningShape(uiApp.ActiveUIDocument.Document,
						CurrentElementForm);
					if (oFamilySymbol == null)
						return;
					// ActualDim1 is used here where framing uses Dim1.
					double object_width = Dimentions.ActualDim1 / 2;
					double object_height = Dimentions.Dim2 / 2;
					if (ElementForm == OpeningShape.Rectangle && CurrentElementForm == OpeningShape.Round)
					{
						object_height = Math.Sqrt(Math.Pow(Dimentions.ActualDim1 / 2, 2) + Math.Pow(Dimentions.Dim2 / 2, 2));
						object_width = object_height;
					}
					//OpeningDimensionsType
					if (OpeningDimensionsType == OpeningSizeType.DefinedSize)
					{
						if (CurrentElementForm == OpeningShape.Round)
						{
							object_width = OpeningDiameterConst / 2;
							object_height = OpeningDiameterConst / 2;
						}
						else
						{
							object_width = OpeningHeightConst / 2;
							object_height = OpeningWidthConst / 2;
						}
					}
					if (OpeningStatus == OpeningType.Exported)
					{
						// Exported openings keep their stored point. It is set after all face
						// choices, so those choices do not move it.
						insertPoint = InsertedPoint.GetXYZ();
					}
					CalculatedInsertPoint = new ElementUtils.StorageClasses.XYZPoint(insertPoint);
					// The slope direction on the face, used later to orient the symbol.
					XYZ slopeUpVector = Geometry.VectorUtils.GetSlopeVector(insertPoint, faceNormal);
					AddOpeningInFloorCeilingRoof(uiApp, insertPoint, intersectPoints, oFamilySymbol, insertionFace,
						object_height, object_width, 0, neededFace, slopeUpVector);
					SetRotateParameter(this, faceNormal);
				}
			}
			catch { }
		}

		/// <summary>
		/// Add opening in floor ceilign or roof
		/// </summary>
		/// <param name="uiApp">UI Application</param>
		/// <param name="point">Point of insertion</param>
		/// <param name="intersectingPoints">Points </param>
		/// <param name="oFamilySymbol"></param>
		/// <param name="insertionFace"></param>
		/// <param name="object_width"></param>
		/// <param name="object_height"></param>
		/// <param name="neededFace"></param>
		/// <returns></returns>
		private void AddOpeningInFloorCeilingRoof(UIApplication uiApp, XYZ point, List<XYZ> intersectingPoints,
			FamilySymbol oFamilySymbol, Autodesk.Revit.DB.Face insertionFace,
			double object_width, double object_height, double horizontal_delta,
			Autodesk.Revit.DB.Face neededFace = null, XYZ slopeUpVector = null)
		{
			XYZ insertionPoint = new XYZ(0, 0, 0);
			// Thickness is read before the opening exists, so the new instance cannot affect it.
			double hostThickness = GetHostThickness(uiApp);

			XYZ insertFaceNormal = FaceUtils.GetNormal(insertionFace);


			Reference refFace = insertionFace.Reference;
			// The reference of neededFace wins over the insertion face when one is given.
			if (neededFace != null)
			{
				refFace = neededFace.Reference;
			}
			if (refFace == null)
			{
				oElement = CreateFamilyInstanceUtils.NewFamilyInstance(uiApp.ActiveUIDocument.Document,
					insertionFace, point, insertionPoint, oFamilySymbol as FamilySymbol);
			}
			else
			{
				XYZ neededFaceNormal = XYZ.Zero;
				try
				{
					// A non-planar neededFace leaves this normal as zero; the exception is
					// swallowed.
					neededFaceNormal = (neededFace as PlanarFace).FaceNormal;
				}
				catch { }
				oElement = CreateFamilyInstanceUtils.NewFamilyInstance(uiApp.ActiveUIDocument.Document,
					refFace, point, insertionPoint, oFamilySymbol as FamilySymbol);
				DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);

				//Changing rotation facing orientation if face is planar and neede face will be top. Othewise symbol will have wrong rotation
				try
				{
					// The instance is rotated about the face normal through the point until
					// FacingOrientation matches the slope up vector. Without this the symbol lands
					// with the wrong rotation on sloped faces.
					if (neededFace != null && neededFace is PlanarFace && slopeUpVector != null)
					{
						DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);
						Line rotationLine = LineUtils.NewLineUnbound(point, neededFaceNormal);

						double needAngle = (oElement as FamilyInstance).FacingOrientation.AngleOnPlaneTo(slopeUpVector, neededFaceNormal);
						ElementTransformUtils.RotateElement(uiApp.ActiveUIDocument.Document, oElement.Id,
							rotationLine, needAngle);
					}
				}
				catch { }
			}

			// After regeneration, placement can drift. The instance is moved back when it is more
			// than 0.001 from the requested point.
			DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);
			//Correcting symbol posistion
			if ((oElement as FamilyInstance).Location != null)
			{
				if ((oElement as FamilyInstance).Location as LocationPoint != null)
				{
					var p1 = ((oElement as FamilyInstance).Location as LocationPoint).Point;
					if (p1.DistanceTo(point) > 0.001)
					{
						XYZ v1 = point - p1;
						ElementTransformUtils.MoveElement(uiApp.ActiveUIDocument.Document, oElement.Id, v1);
					}
				}
			}

			//Give other data
			SetOpeningDimmensionsAndParametersInFloorCeilingRoof(object_width, object_height, horizontal_delta, hostThickness);
			//Since version 2017 insertion face and needed face create sometimes openings or more or less than need depth,
			//as we know needed face defined normals determination. So in case of FullIntersect == false check needededFaces normals
			//and into account transform
			CalculateAndSetDepthForNotFullInterference(point, insertFaceNormal);
		}
		#endregion
		
	}
}
