// Stand-in for the host program's API (Autodesk.Revit.DB): failure handling types. The stand-in posts
// no failures, so a preprocessor set on a transaction is kept but never called.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }
    public enum FailureResolutionType { Invalid, Default, DeleteElements, SkipElements }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public partial class FailureDefinitionId
    {
        public FailureDefinitionId(System.Guid guid) { Guid = guid; }
        public System.Guid Guid { get; }
        public override bool Equals(object obj) => obj is FailureDefinitionId o && o.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    public partial class FailureMessageAccessor
    {
        readonly FailureDefinitionId _id;
        readonly FailureSeverity _severity;
        readonly string _description;
        internal FailureMessageAccessor(FailureDefinitionId id, FailureSeverity severity, string description) { _id = id; _severity = severity; _description = description; }
        public FailureSeverity GetSeverity() => _severity;
        public string GetDescriptionText() => _description;
        public FailureDefinitionId GetFailureDefinitionId() => _id;
        public override string ToString() => _description;
    }

    public partial class FailuresAccessor
    {
        readonly Transaction _transaction;
        internal readonly List<FailureMessageAccessor> Messages;
        internal FailuresAccessor(Transaction transaction, List<FailureMessageAccessor> messages) { _transaction = transaction; Messages = messages; }
        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>(Messages);
        public string GetTransactionName() => _transaction.Name;
        /// <summary>
        /// Always an empty list in this stub, whatever resolutions were tried.
        /// </summary>
        public IList<FailureResolutionType> GetAttemptedResolutionTypes(FailureMessageAccessor failure) => new List<FailureResolutionType>();
        public void DeleteWarning(FailureMessageAccessor failure) { if (failure.GetSeverity() == FailureSeverity.Warning) Messages.Remove(failure); }
        public void ResolveFailure(FailureMessageAccessor failure) => Messages.Remove(failure);
    }

    public partial class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor;
        internal bool ClearAfterRollback;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
        public FailureHandlingOptions SetClearAfterRollback(bool clear) { ClearAfterRollback = clear; return this; }
    }

    public partial class Transaction
    {
        FailureHandlingOptions _failureOptions = new FailureHandlingOptions();
        public FailureHandlingOptions GetFailureHandlingOptions() => _failureOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { _failureOptions = options; }
    }

    public static partial class BuiltInFailures
    {
        /// <summary>
        /// Each id is a fresh random GUID made once per run, unlike Revit's built-in failure ids,
        /// which are fixed, so these ids match only other references to the same field in the same
        /// run.
        /// </summary>
        static FailureDefinitionId Id() => new FailureDefinitionId(System.Guid.NewGuid());

        public static partial class GroupFailures
        {
            public static readonly FailureDefinitionId CannotRemoveGroupMemberConstraint = Id(), AtomViolationWhenMultiPlacedInstances = Id(), AtomTouchedNotAllowed = Id(), AtomTouchedNotAllowedDelete = Id();
        }

        public static partial class ConstraintFailures
        {
            public static readonly FailureDefinitionId UndeletedConstraints = Id();
        }

        public static partial class FamilyFailures
        {
            public static readonly FailureDefinitionId FamilyParameterNoExist = Id(), CannotMakeTypeCB = Id(), CannotMakeType = Id(), DeletingBadFamType = Id(), DeletingBadFamTypeDumped = Id();
        }
    }
}
