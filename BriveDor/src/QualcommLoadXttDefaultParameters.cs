/*
 * Specializes the xtt-loading parameters by re-declaring XttFileLocation over the base storage,
 * while validation and construction defer to the base class.
 */
using System;
using System.Runtime.Serialization ;

#pragma warning disable 420,1591

namespace BriveDor
{
    [Serializable()]
    public class QualcommLoadXttDefaultParameters : QualcommLoadXttParameters
    {
        /// <summary>
        /// Hides the inherited property with one that reads and writes the base value, so access
        /// through either type sees the same location.
        /// </summary>
        new public string XttFileLocation
        {
            get
            {
                return base.XttFileLocation;
            }
            set
            {
                base.XttFileLocation = value;
            }
        }
        
        // Constructor
        public QualcommLoadXttDefaultParameters()
        {
            CustomInitialize();
        }
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        /// <summary>
        /// Deserialization constructor; the base restores state, and then CustomInitialize runs as
        /// in the default constructor.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public QualcommLoadXttDefaultParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }
      
    }
}
