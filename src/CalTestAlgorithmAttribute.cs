using System;
using System.Collections.Generic;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// The following attribute marks a class as a cal test algorithm and describes
    /// the operation it performs.
    /// </summary>
    public sealed class CalTestAlgorithmAttribute : Attribute
    {
        #region Member Variables
        /// <summary>
        /// Unique key for the operation; the module keeps only the first attribute found per
        /// number, so duplicates across types are dropped silently.
        /// </summary>
        private int mOperationNumber;
        private string mOperationName;
        private string mGroupName;
        private OperationTypeEnum mOperationType;
        private OperationRecoverTypeEnum mRecoverType;
        /// <summary>
        /// Not set by the constructor; the module's discovery pass fills it with the class that
        /// carries the attribute, and it is null until then.
        /// </summary>
        private Type mType;
        /// <summary>
        /// Starts empty and is exposed by reference, so callers add devices through RequiredDevices
        /// rather than through a setter.
        /// </summary>
        private List<string> mRequiredDevices = new List<string>();

        #endregion

        /// <summary>
        /// The first constructor takes in all the basic variables needed to identify 
        /// for each attribute which algorithm it goes with
        /// </summary>
        /// <param name="operationNumber"></param>
        /// <param name="operationName"></param>
        /// <param name="operationType"></param>
        /// <param name="recoverType"></param>
        public CalTestAlgorithmAttribute(int operationNumber, string operationName, OperationTypeEnum operationType, OperationRecoverTypeEnum recoverType)
        {
            mOperationName = operationName;
            mOperationNumber = operationNumber;
            mOperationType = operationType;
            mRecoverType = recoverType;
        }

        /// <summary>
        /// Gets the collection of the devices absolutely required for this operation
        /// </summary>
        public List<string> RequiredDevices
        {
            get { return mRequiredDevices; }
        }

        /// <summary>
        /// Used as the key everywhere: module lookups, status dictionaries and the operation
        /// started and complete events.
        /// </summary>
        public int OperationNumber
        {
            get { return mOperationNumber; }
        }

        /// <summary>
        /// The name of the operation
        /// </summary>
        public string OperationName
        {
            get { return mOperationName; }
        }

        /// <summary>
        /// The group name that the operation falls in.  Can be null
        /// </summary>
        public string GroupName
        {
            get { return mGroupName; }
            set { mGroupName = value; }
        }

        /// <summary>
        /// An enumeration of the type of cal this operation goes in
        /// </summary>
        public OperationTypeEnum OperationType
        {
            get { return mOperationType; }
        }

        /// <summary>
        /// An enumeration of the action the module takes upon failure of this operation
        /// </summary>
        public OperationRecoverTypeEnum RecoverType
        {
            get { return mRecoverType; }
        }

        /// <summary>
        /// The class this attribute was found on, assigned during discovery and used later to
        /// create the operation instance.
        /// </summary>
        public System.Type Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// A simplified method to get the attribute of an object
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static CalTestAlgorithmAttribute GetAttribute(object o)
        {
            // Inherited attributes count, so a subclass of a marked class reports its base class's
            // operation number. Only the first match is returned, and o must not be null.
            object[] attributes = o.GetType().GetCustomAttributes(typeof(CalTestAlgorithmAttribute), true);
            if (attributes != null && attributes.Length > 0)
                return (CalTestAlgorithmAttribute)attributes[0];
            else
                return null;
        }

    }
}
