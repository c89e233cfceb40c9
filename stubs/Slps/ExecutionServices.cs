// Stands in for the code-protection runtime (Slps.Engine): the protected method bodies live in the
// licence it would unlock. No licence is held here, so every protected call is refused.
using System;

namespace Slps.Engine.Execution.Internal
{
    public static class ExecutionServices
    {
        public static object ExecuteMethod(object instance, string methodId, string featureId, object[] arguments, object typeArguments, object state) =>
            throw new UnauthorizedAccessException("The protected feature is not licensed on this computer.");
    }
}
