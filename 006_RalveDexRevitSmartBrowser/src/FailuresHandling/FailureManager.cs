/*
 * Handles Revit failure messages during a transaction: it deletes warnings, and for errors it logs
 * the description and tries the default resolution. The first error that resolves makes the
 * transaction proceed with commit. A failure that has already been tried three or more times shows
 * a dialog and rolls the transaction back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalveDex.Revit.SmartBrowser.FailuresHandling
{
    public class FailureManager : IFailuresPreprocessor
    {

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {

            List<FailureResolutionType> attempedResulutions = new List<FailureResolutionType>();
            List<FailureMessageAccessor> ll = new List<FailureMessageAccessor>();

            IList<FailureMessageAccessor> failureMsgs = failuresAccessor.GetFailureMessages();


            string transactionName = failuresAccessor.GetTransactionName();


            foreach (FailureMessageAccessor failure in failureMsgs)
            {
                // Checked before the severity, so a warning can also trigger a rollback once it
                // has three recorded resolution attempts.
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
                    string msg = failure.GetDescriptionText();
                    LoggerUtilities.LoggingUtilities.WriteToLogFileMessage(String.Format(Ac.Mui.Localization.GetString("messageSuprresingRevitMessage"), msg), "");

                    FailureDefinitionId failID = failure.GetFailureDefinitionId();

                    try
                    {

                        // Returning right after the first successful resolution leaves any later
                        // messages in this list unhandled during this call.
                        failuresAccessor.ResolveFailure(failure);
                        return FailureProcessingResult.ProceedWithCommit;
                    }
                    catch
                    {

                    }


                }

            }
            return FailureProcessingResult.Continue;
        }
    }
}
