using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// Keeps the Windows Forms designer from opening this component class as a design surface.
    /// </summary>
    [DesignerCategory("Code")]
    public class SequenceService : CalTestService, ISequenceService
    {
        private bool mAbortRequested = false;

        #region ISequenceService Members

        /// <summary>
        /// Only stores the value; nothing in this class reads it, so callers must poll it
        /// themselves.
        /// </summary>
        public virtual bool AbortRequested
        {
            get { return this.mAbortRequested; }
            set { this.mAbortRequested = value; }
        }

        public virtual void CheckOnError(object requestor, Exception exception)
        {
        }

        public virtual void CheckOnFail(object requestor)
        {
        }

        public virtual void Check(object requestor)
        {
        }

        /// <summary>
        /// This function sets the percent complete
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="percent"></param>
        public virtual void SetPercentComplete(object caller, int percent)
        {
        }

        /// <summary>
        /// Popups a dialog box
        /// </summary>
        /// <param name="msg">The message to display</param>
        /// <param name="sk1Title">The first sk title</param>
        /// <param name="sk2Title">The second sk title</param>
        /// <param name="sk3Title">The third sk title</param>
        /// <param name="sk4Title">The fourth sk title</param>
        /// <param name="sk5Title">The fifth sk title</param>
        /// <returns>An integer specifying which sk was hit</returns>
        public virtual int PopupDialogBox(string msg, string sk1Title, string sk2Title, string sk3Title, string sk4Title, string sk5Title)
        {
            // With no user interface, this always reports that the first soft key was chosen.
            return 1;
        }

        #endregion
    }

    /// <summary>
    /// Every method is a no-op, so a module with no logger configured discards all log and record
    /// output.
    /// </summary>
    [DesignerCategory("Code")]
    public class LoggingService : CalTestService, ILoggingService
    {

        #region ILoggingService Members

        public virtual void OpenLog()
        {
        }

        public virtual void WriteLog(string text)
        {
        }

        public virtual void CloseLog()
        {
        }

        public virtual void OpenRecord()
        {
        }

        public virtual void WriteRecord(string text)
        {
        }

        public virtual void CloseRecord()
        {

        }

        #endregion
    }

    [DesignerCategory("Code")]
    public class DUTInfoService : CalTestService, IDUTInfoService
    {

        #region IDUTInfoService Members

        /// <summary>
        /// By default no device or option is reported present, and all identity strings are empty.
        /// </summary>
        public virtual bool DevicePresent(string deviceName)
        {
            return false;
        }

        public virtual bool OptionPresent(string optionString)
        {
            return false;
        }

        public virtual string FWRevision
        {
            get { return ""; }
        }

        public virtual string ModelNumber
        {
            get { return ""; }
        }

        public virtual string SerialNumber
        {
            get { return ""; }
        }

        #endregion
    }

    [DesignerCategory("Code")]
    public class ConfigurationService : CalTestService, IConfigurationService
    {
        /// <summary>
        /// Ordinal, case-sensitive keys; a null flag name throws from the dictionary.
        /// </summary>
        private Dictionary<string, string> flags = new Dictionary<string, string>();

        /// <summary>
        /// Defines an event that is raised when the event flags or settings are changed
        /// </summary>
        public event VoidDelegate FlagChangedEvent;

        #region IConfigurationService Members

        /// <summary>
        /// A method to query the flags contained in this service
        /// </summary>
        /// <param name="flagName"></param>
        /// <returns></returns>
        public virtual string GetFlag(string flagName)
        {
            string retVal;
            // A flag that was never set reads as null, not as an empty string.
            if (flags.TryGetValue(flagName, out retVal))
                return retVal;
            else
                return null;
        }

        /// <summary>
        /// A method to set a flag
        /// </summary>
        /// <param name="flagName"></param>
        /// <param name="value"></param>
        public virtual void SetFlag(string flagName, string value)
        {
            // Setting a flag always adds or overwrites it, and then raises the change event even
            // when the value is the same.
            if (flags.ContainsKey(flagName))
                flags[flagName] = value;
            else
                flags.Add(flagName, value);
            if (FlagChangedEvent != null)
                FlagChangedEvent();
        }

        private string mWorkingDirectory;
        public string WorkingDirectory
        {
            get { return mWorkingDirectory; }
            set { mWorkingDirectory = value; }
        }

        /// <summary>
        /// A live view of the keys; calling SetFlag while enumerating it throws.
        /// </summary>
        public IEnumerable<string> FlagNames
        {
            get { return flags.Keys; }
        }

        #endregion
    }

    [DesignerCategory("Code")]
    public class EquipmentService : CalTestService, IEquipmentService
    {
        #region IEquipmentService Members

        public virtual object GetDevice(string deviceName, Type deviceType)
        {
            // With no equipment configured, every lookup returns null, so callers must check
            // before using the device.
            return null;
        }

        public virtual object GetDirectIODevice(string deviceName)
        {
            return null;
        }
        #endregion

    }
}
