/*
 * Handles Revit failure messages for update operations. It deletes warnings, and rolls the
 * transaction back on errors whose ids are listed in a fixed set of group, constraint and family
 * failures. Before rolling back, it logs the failure to the path given at construction and applies
 * the default resolution. As in FailureManager, three or more attempted resolutions for one
 * message show a dialog and force a rollback. Errors that are not in the list are left untouched,
 * and processing continues.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Text;

namespace RalveDex.Revit.SmartBrowser.FailuresHandling
{
    public class FailureManagerForUpdate : IFailuresPreprocessor
    {
        /// <summary>
        /// Log target passed to the logger; it stays empty when the parameterless constructor is
        /// used.
        /// </summary>
        string _filePath = string.Empty;

        public FailureManagerForUpdate()
        {
        }

        public FailureManagerForUpdate(string filePath)
        {
            _filePath = filePath;
        }


        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {

            List<FailureResolutionType> attempedResulutions = new List<FailureResolutionType>();
            List<FailureMessageAccessor> ll = new List<FailureMessageAccessor>();

            IList<FailureMessageAccessor> failureMsgs = failuresAccessor.GetFailureMessages();


            string transactionName = failuresAccessor.GetTransactionName();


            foreach (FailureMessageAccessor failure in failureMsgs)
            {
                // Checked before the severity test, so it applies to warnings as well as errors.
                if(failuresAccessor.GetAttemptedResolutionTypes(failure).Count >= 3)
                    {
                    TaskDialog.Show(RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), Ac.Mui.Localization.GetString("messageFailureResolveFail"));
                    return FailureProcessingResult.ProceedWithRollBack;
                    
                }


                FailureSeverity fseverity = failure.GetSeverity();

                if (fseverity == FailureSeverity.Warning)
                {
                    failuresAccessor.DeleteWarning(failure);
                }
                else
                {
                    FailureDefinitionId failID = failure.GetFailureDefinitionId();
                    // Only these failure ids are acted on. Any other error falls through, and if
                    // no message ends the loop, the method returns Continue.
                    if (failID == BuiltInFailures.GroupFailures.CannotRemoveGroupMemberConstraint ||
                                   failID == BuiltInFailures.GroupFailures.AtomViolationWhenMultiPlacedInstances ||
                                   failID == BuiltInFailures.GroupFailures.AtomTouchedNotAllowed || failID == BuiltInFailures.GroupFailures.AtomTouchedNotAllowedDelete ||

                                     failID == BuiltInFailures.ConstraintFailures.UndeletedConstraints ||

                                   failID == BuiltInFailures.FamilyFailures.FamilyParameterNoExist ||
                                   failID == BuiltInFailures.FamilyFailures.CannotMakeTypeCB ||
                                   failID == BuiltInFailures.FamilyFailures.CannotMakeType ||
           failID == BuiltInFailures.FamilyFailures.DeletingBadFamType ||
           failID == BuiltInFailures.FamilyFailures.DeletingBadFamTypeDumped



        )
                    {

                        // A logging failure is ignored, so it cannot stop the rollback.
                        try
                        {
                            LoggerUtilities.LoggingUtilities.WriteToLogFileMessage(failure.ToString(), _filePath);
                        }
                        catch
                        {
                        }
                        // Unlike the logging step, this call is not guarded. If ResolveFailure
                        // throws, the exception leaves the method; otherwise the whole transaction
                        // is rolled back rather than committed.
                        failuresAccessor.ResolveFailure(failure);
                        return FailureProcessingResult.ProceedWithRollBack;

                    }
                }

            }
            return FailureProcessingResult.Continue;
        }
    }
}
