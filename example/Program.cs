/*
 * Runs a console sequence over a small module: Main takes up to two measured values from the
 * arguments and falls back to 5.02 and 0.7. It adds a console logger to an ExampleModule and
 * performs each FULL operation in turn, giving each the next value. Perform builds the operation
 * for the number and raises OperationStarted. The LimitOperation then checks the value against its
 * limits and reports a condition line and a result through the status service its site supplies.
 * Perform raises OperationComplete and reads that result back, and the loop runs between
 * StartSequence and EndSequence.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Agilent.CalTest.ModuleCommon;

namespace Example
{
    /// <summary>
    /// A module of the example's own: each operation measures the value that Perform hands it.
    /// </summary>
    public class ExampleModule : CalTestModule
    {
        public override event OperationStateDelegate OperationStarted;
        public override event OperationStateDelegate OperationComplete;

        public override CalTestStatusEnum Perform(int operationID, object[] vars)
        {
            // The cast throws InvalidCastException if the number maps to a class that is not a
            // LimitOperation.
            LimitOperation operation = (LimitOperation)GetCalTestAlgorithm(operationID);
            // Skipping raises while nobody has subscribed avoids a NullReferenceException from
            // invoking a null delegate.
            if (OperationStarted != null)
                OperationStarted(operationID);
            // vars[0] must hold a boxed double, because unboxing a boxed int as double throws
            // InvalidCastException.
            operation.Run((double)vars[0]);
            if (OperationComplete != null)
                OperationComplete(operationID);
            // The status is read after Run has reported, so it is the PASS or FAIL that Run just
            // set.
            return ((IStatusService)GetService(typeof(IStatusService))).GetStatus(operationID);
        }

        protected override bool FilterOperations(CalTestAlgorithmAttribute info, Type t)
        {
            // The tests' module returns true for number 4, and 4 is then missing from its ID list,
            // so returning false here keeps every operation.
            return false;
        }
    }

    /// <summary>
    /// Compares the measured value against its limits and reports it through the status service.
    /// </summary>
    public abstract class LimitOperation : Component
    {
        /// <summary>
        /// Label that heads the condition line in the operation's record.
        /// </summary>
        private string mCondition;
        /// <summary>
        /// Both limits are inclusive, so a value equal to either one passes.
        /// </summary>
        private double mLowerLimit;
        private double mUpperLimit;

        protected LimitOperation(string condition, double lowerLimit, double upperLimit)
        {
            mCondition = condition;
            mLowerLimit = lowerLimit;
            mUpperLimit = upperLimit;
        }

        public void Run(double measured)
        {
            // Site must be set or this throws NullReferenceException; the tests assert that
            // GetCalTestAlgorithm returns an operation already sited in the module.
            IStatusService status = (IStatusService)Site.GetService(typeof(IStatusService));
            CalTestStatusEnum result = measured >= mLowerLimit && measured <= mUpperLimit ? CalTestStatusEnum.PASS : CalTestStatusEnum.FAIL;
            // The upper limit is passed before the lower one, and the record still prints the
            // lower limit first.
            status.UpdateConditionStatus(this, mCondition, measured, mUpperLimit, mLowerLimit, result);
            // The condition line is reported before the overall result, which is what Perform
            // reads back.
            status.UpdateCalTestStatus(this, result);
        }
    }

    [CalTestAlgorithm(1, "Reference voltage", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_PRESET)]
    public class ReferenceVoltageOperation : LimitOperation
    {
        /// <summary>
        /// The default 5.02 lies within 4.95..5.05 and passes, while 5.06 would fail.
        /// </summary>
        public ReferenceVoltageOperation() : base("Reference 5 V (V)", 4.95, 5.05) { }
    }

    [CalTestAlgorithm(2, "Noise floor", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_NOACTION)]
    public class NoiseFloorOperation : LimitOperation
    {
        /// <summary>
        /// The default 0.7 lies within 0..1 and passes, while any negative reading fails.
        /// </summary>
        public NoiseFloorOperation() : base("Noise (mV rms)", 0, 1) { }
    }

    /// <summary>
    /// Prints the records to the console.
    /// </summary>
    public class ConsoleLoggingService : LoggingService
    {
        public override void WriteRecord(string text)
        {
            // Write rather than WriteLine, because the lines handed over at completion already end
            // in a newline.
            Console.Write("  " + text);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            double[] measured = { 5.02, 0.7 };
            // Extra arguments beyond the two values are ignored. The invariant culture parses
            // "5.02" the same under any locale, and text that is not a number throws
            // FormatException.
            for (int i = 0; i < args.Length && i < measured.Length; i++)
                measured[i] = double.Parse(args[i], CultureInfo.InvariantCulture);

            ExampleModule module = new ExampleModule();
            module.Add(new ConsoleLoggingService());
            module.StartSequence();
            int index = 0;
            // The IDs come back sorted, so the first value goes to operation 1 and the second to
            // operation 2.
            foreach (int operationID in module.GetOperationIDs(OperationTypeEnum.FULL))
            {
                Console.WriteLine("{0} {1}", operationID, module.GetOperationName(operationID));
                CalTestStatusEnum status = module.Perform(operationID, new object[] { measured[index++] });
                Console.WriteLine("  {0}", status);
            }
            module.EndSequence();
        }
    }
}
