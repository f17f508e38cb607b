/*
 * Contracts for the services that a cal test module hands out through its container; for each of
 * them, when no sited component already supplies it, the module creates a default class that
 * implements it.
 */
using System;
using System.Collections.Generic;

namespace Agilent.CalTest.ModuleCommon
{
    public interface ISequenceService
    {
        bool AbortRequested { get; set; }
        void CheckOnError(object requestor, Exception exception);
        void CheckOnFail(object requestor);
        void Check(object requestor);
        void SetPercentComplete(object caller, int percent);
        /// <summary>
        /// Returns an integer telling which sk was hit; the default implementation always returns
        /// 1.
        /// </summary>
        int PopupDialogBox(string msg, string sk1Title, string sk2Title, string sk3Title, string sk4Title, string sk5Title);
    }

    public interface ILoggingService
    {
        void OpenLog();
        void WriteLog(string text);
        void CloseLog();
        void OpenRecord();
        void WriteRecord(string text);
        void CloseRecord();
    }

    public interface IDUTInfoService
    {
        bool DevicePresent(string deviceName);
        bool OptionPresent(string optionString);
        string FWRevision { get; }
        string ModelNumber { get; }
        string SerialNumber { get; }
    }

    public interface IConfigurationService
    {
        /// <summary>
        /// The default implementation returns null for a flag that was never set.
        /// </summary>
        string GetFlag(string flagName);
        /// <summary>
        /// The default implementation adds or overwrites the flag, then raises FlagChangedEvent.
        /// </summary>
        void SetFlag(string flagName, string value);

        string WorkingDirectory { get; set; }

        IEnumerable<string> FlagNames { get; }

        event VoidDelegate FlagChangedEvent;
    }

    public interface IStatusService
    {
        void UpdateCalTestStatus(object operation, CalTestStatusEnum status);
        /// <summary>
        /// The default implementation keeps one formatted record per condition, so a later call for
        /// the same condition replaces the earlier record.
        /// </summary>
        void UpdateConditionStatus(object operation, string condition, double datum, double upperLimit, double LowerLimit, CalTestStatusEnum result);
        /// <summary>
        /// The default implementation returns a new list, empty when the operation has no records.
        /// </summary>
        List<string> GetRecord(int operationNumber);
        /// <summary>
        /// The default implementation reports NOTRUN for an operation that never recorded a status.
        /// </summary>
        CalTestStatusEnum GetStatus(int operationNumber);

        event ResultPublishedDelegate ResultPublished;
    }

    public interface IDatapointService
    {
        /// <summary>
        /// Both limits are out parameters; the default implementation sets them to the extremes of
        /// double.
        /// </summary>
        void GetLimits(object operation, Dictionary<string, object> conditions, out double lowerLimit, out double upperLimit);
        List<Dictionary<string, object>> GetDrivingDataSet(object operation);
    }
    

    public interface IEquipmentService
    {
        object GetDevice(string deviceName, Type deviceType);
        object GetDirectIODevice(string deviceName);
    }
}
