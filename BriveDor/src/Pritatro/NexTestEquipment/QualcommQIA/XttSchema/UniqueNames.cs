using System;

namespace Pritatro.NexTestEquipment.QualcommQIA.XttSchema
{
    /// <summary>
    /// There are times when you need a the full properties XML (GUIDs included)
    /// To use, instantiate, use in a using block with IDisposable, then
    /// when it is destroyed, it will restore the PropertyBase's value.
    /// 
    /// Usage:
    /// <code>
    /// using (UniqueNames ignored = new UniqueNames(true))
    /// {
    ///     Do stuff in here
    /// }
    /// </code>
    /// 
    /// </summary>
    public class UniqueNames : IDisposable
    {
        /// <summary>
        /// The static flag value from before this scope, restored on Dispose so nested scopes
        /// unwind correctly.
        /// </summary>
        private bool savedValue;

        public UniqueNames(bool writeUniqueNames = true)
        {
            savedValue = PropertyBase.writeUniqueNames;
            // Changes a static shared by every PropertyBase, so it affects all serialization
            // running during the scope.
            PropertyBase.writeUniqueNames = writeUniqueNames;
        }

        public void Dispose()
        {
            PropertyBase.writeUniqueNames = savedValue;
        }
    }
}
