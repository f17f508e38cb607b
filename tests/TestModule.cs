/*
 * Supplies the module and operations that the tests drive. Perform builds the operation, raises
 * OperationStarted, measures the given double against 0..10, raises OperationComplete and reads
 * the status back. Public Start, Complete and DisposeComponents let tests raise the events or
 * dispose without a run. The tagged classes use numbers 1, 3 and 4, with DerivedFlatnessOperation
 * inheriting 3 and FilterOperations dropping 4. RecordingLogger and CountingService record what
 * reaches them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.CalTest.ModuleCommon;

namespace ModuleCommon.Tests
{
    /// <summary>
    /// Plays the module author's part: its operations live in this assembly, which the module scans.
    /// </summary>
    public class TestModule : CalTestModule
    {
        public override event OperationStateDelegate OperationStarted;
        public override event OperationStateDelegate OperationComplete;

        public override CalTestStatusEnum Perform(int operationID, object[] vars)
        {
            // The cast throws InvalidCastException for a number whose class is not a
            // MeasureOperation.
            MeasureOperation operation = (MeasureOperation)GetCalTestAlgorithm(operationID);
            Start(operationID);
            // vars[0] must hold a boxed double.
            operation.Measure((double)vars[0]);
            Complete(operationID);
            return ((IStatusService)GetService(typeof(IStatusService))).GetStatus(operationID);
        }

        protected override bool FilterOperations(CalTestAlgorithmAttribute info, Type t)
        {
            // Returning true excludes the operation, and the tests confirm that number 4 is
            // missing from the IDs.
            return info.OperationNumber == 4;
        }

        public void Start(int operationID)
        {
            // Skipping raises while nobody has subscribed avoids invoking a null delegate.
            if (OperationStarted != null)
                OperationStarted(operationID);
        }

        public void Complete(int operationID)
        {
            if (OperationComplete != null)
                OperationComplete(operationID);
        }

        public void DisposeComponents()
        {
            // Dispose is protected on the module, so this wrapper is what lets tests dispose it.
            Dispose(true);
        }
    }

    public class MeasureOperation : Component
    {
        public void Measure(double datum)
        {
            // Site must be set, which is the case when the module created the operation.
            IStatusService status = (IStatusService)Site.GetService(typeof(IStatusService));
            // The bounds are inclusive, so 0 and 10 pass and 12.5 fails.
            CalTestStatusEnum result = datum >= 0 && datum <= 10 ? CalTestStatusEnum.PASS : CalTestStatusEnum.FAIL;
            // The upper limit of 10 is passed before the lower limit of 0.
            status.UpdateConditionStatus(this, "Level", datum, 10, 0, result);
            status.UpdateCalTestStatus(this, result);
        }
    }

    [CalTestAlgorithm(3, "Flatness", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_NOACTION)]
    public class FlatnessOperation : MeasureOperation { }

    /// <summary>Inherits operation number 3, so the module keeps only one of the two classes.</summary>
    public class DerivedFlatnessOperation : FlatnessOperation { }

    [CalTestAlgorithm(1, "Gain", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_PRESET, GroupName = "RF")]
    public class GainOperation : MeasureOperation { }

    [CalTestAlgorithm(4, "Hidden", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_NOACTION)]
    public class HiddenOperation : MeasureOperation { }

    public class RecordingLogger : LoggingService
    {
        /// <summary>
        /// Holds "open", each written text and "close" in call order.
        /// </summary>
        public List<string> Calls = new List<string>();
        public override void OpenRecord() { Calls.Add("open"); }
        public override void WriteRecord(string text) { Calls.Add(text); }
        public override void CloseRecord() { Calls.Add("close"); }
    }

    public class CountingService : CalTestService
    {
        public int Started;
        /// <summary>
        /// Counts every OperationStarted raise that reaches this service while it is added to the
        /// module.
        /// </summary>
        public override void OperationStarted(int operationNum) { Started++; }
    }
}
