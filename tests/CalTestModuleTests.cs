/*
 * Tests CalTestModule through TestModule, covering attribute-based discovery and description of
 * operations, creation of sited operations, and service lookup with defaults. They also cover
 * adding, removing and disposing components, configuration flags, and the status service's results
 * and condition records. xUnit builds a new instance of the class for every test, so each test
 * starts with a fresh module and fresh service state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Agilent.CalTest.ModuleCommon;
using Xunit;

namespace ModuleCommon.Tests
{
    public class CalTestModuleTests
    {
        private TestModule module = new TestModule();

        private IStatusService Status
        {
            // The service is looked up on each read, but the module returns the same instance
            // every time, so all reads see one shared state.
            get { return (IStatusService)module.GetService(typeof(IStatusService)); }
        }

        [Fact]
        public void DiscoversSortedUnhiddenOperationsKeepingOneClassPerNumber()
        {
            // Number 4 is filtered out and DerivedFlatnessOperation repeats number 3, so only 1
            // and 3 remain. This call returns them sorted, while the other list is sorted here
            // because its order is not asserted.
            Assert.Equal(new List<int> { 1, 3 }, module.GetOperationIDs(OperationTypeEnum.FULL));
            List<int> all = module.GetOperationsIDs();
            all.Sort();
            Assert.Equal(new List<int> { 1, 3 }, all);
        }

        [Fact]
        public void DescribesOperations()
        {
            Assert.Equal("Gain", module.GetOperationName(1));
            Assert.Equal("RF", module.GetOperationGroupName(1));
            // Operation 3 sets no GroupName, so it yields null.
            Assert.Null(module.GetOperationGroupName(3));
            Assert.Equal(OperationRecoverTypeEnum.OPERATION_RECOVER_PRESET, module.GetOperationRecoverType(1));
            // The second call shows the added device, so the list returned is the stored one and
            // not a copy.
            module.GetOperationDevices(1).Add("Source");
            Assert.Equal(new List<string> { "Source" }, module.GetOperationDevices(1));
        }

        [Fact]
        public void UnknownOperationNumberThrows()
        {
            Assert.Throws<KeyNotFoundException>(() => module.GetOperationName(99));
        }

        [Fact]
        public void GetAttributeFindsInheritedAttributeOrNull()
        {
            // The attribute is found on the base class FlatnessOperation, and a component without
            // one yields null instead of throwing.
            Assert.Equal(3, CalTestAlgorithmAttribute.GetAttribute(new DerivedFlatnessOperation()).OperationNumber);
            Assert.Null(CalTestAlgorithmAttribute.GetAttribute(new Component()));
        }

        [Fact]
        public void CreatesNewSitedOperationEachCall()
        {
            IComponent first = (IComponent)module.GetCalTestAlgorithm(1);
            IComponent second = (IComponent)module.GetCalTestAlgorithm(1);
            Assert.IsType<GainOperation>(first);
            // Every call builds a new instance, which is sited in the module and can reach the
            // module's shared status service.
            Assert.NotSame(first, second);
            Assert.Same(module, first.Site.Container);
            Assert.Same(first.Site, first.Site.GetService(typeof(ISite)));
            Assert.Same(Status, first.Site.GetService(typeof(IStatusService)));
        }

        [Fact]
        public void FindsAddedServiceElseCreatesEachDefaultOnce()
        {
            RecordingLogger logger = new RecordingLogger();
            module.Add(logger);
            Type[] services = { typeof(ISequenceService), typeof(ILoggingService), typeof(IConfigurationService),
                typeof(IDUTInfoService), typeof(IStatusService), typeof(IDatapointService), typeof(IEquipmentService) };
            // A default service is created on its first request and then returned again. The
            // logger added above replaces the default logging service, and a type that is not a
            // service yields null.
            foreach (Type service in services)
            {
                object created = module.GetService(service);
                Assert.IsAssignableFrom(service, created);
                Assert.Same(created, module.GetService(service));
            }
            Assert.Same(logger, module.GetService(typeof(ILoggingService)));
            Assert.Null(module.GetService(typeof(string)));
        }

        [Fact]
        public void AddSitesOnceAndWiresServiceUntilRemoved()
        {
            CountingService service = new CountingService();
            module.Add(service);
            // The second Add of the same component does not site it again, so the collection holds
            // one entry.
            module.Add(service);
            ComponentCollection snapshot = module.Components;
            // Start raises OperationStarted, which reaches the added service once.
            module.Start(1);
            Assert.Equal(1, service.Started);
            Assert.Single(snapshot);

            module.Remove(service);
            module.Start(1);
            Assert.Equal(1, service.Started);
            Assert.Null(service.Site);
            // The snapshot still holds the service after removal while Components is empty, so
            // each read of Components returns a separate collection.
            Assert.Single(snapshot);
            Assert.Empty(module.Components);
        }

        [Fact]
        public void DisposeDisposesAndUnsitesComponents()
        {
            IComponent operation = (IComponent)module.GetCalTestAlgorithm(1);
            bool disposed = false;
            operation.Disposed += delegate { disposed = true; };
            // Disposal disposes every sited component, clears its site and empties the container.
            module.DisposeComponents();
            Assert.True(disposed);
            Assert.Null(operation.Site);
            Assert.Empty(module.Components);
        }

        [Fact]
        public void ConfigurationFlags()
        {
            IConfigurationService config = (IConfigurationService)module.GetService(typeof(IConfigurationService));
            int changes = 0;
            config.FlagChangedEvent += delegate { changes++; };
            Assert.Null(config.GetFlag("Mode"));
            config.SetFlag("Mode", "Fast");
            config.SetFlag("Mode", "Slow");
            config.WorkingDirectory = "work";
            // Each SetFlag raises the event, even when only the value changes. Setting
            // WorkingDirectory raises nothing, the last value wins, and the name is listed only
            // once.
            Assert.Equal(2, changes);
            Assert.Equal("Slow", config.GetFlag("Mode"));
            Assert.Equal(new[] { "Mode" }, config.FlagNames);
            // The status service refers to the same configuration object that GetService returns.
            Assert.Same(config, ((StatusService)Status).ConfigurationService);
            Assert.Equal("work", ((StatusService)Status).ConfigurationService.WorkingDirectory);
        }

        [Fact]
        public void OperationStatus()
        {
            Assert.Equal(CalTestStatusEnum.NOTRUN, Status.GetStatus(1));
            Status.UpdateCalTestStatus(new GainOperation(), CalTestStatusEnum.FAIL);
            // The number comes from the component's attribute, and a later update overwrites an
            // earlier one.
            Status.UpdateCalTestStatus(new GainOperation(), CalTestStatusEnum.PASS);
            Assert.Equal(CalTestStatusEnum.PASS, Status.GetStatus(1));
            Assert.Equal(CalTestStatusEnum.NOTRUN, Status.GetStatus(3));
            // A component without an operation attribute cannot be given a status.
            Assert.ThrowsAny<Exception>(() => Status.UpdateCalTestStatus(new Component(), CalTestStatusEnum.PASS));
        }

        [Fact]
        public void ConditionLinesArePublishedAndLogged()
        {
            List<string> published = new List<string>();
            Status.ResultPublished += (number, text) => published.Add(number + ":" + text);
            StringWriter trace = new StringWriter();
            TraceListener listener = new TextWriterTraceListener(trace);
            // The listener is added to the process-wide Trace.Listeners and removed in finally, so
            // it cannot leak into other tests.
            Trace.Listeners.Add(listener);
            try
            {
                Status.UpdateConditionStatus(new GainOperation(), "Level", 1, 10, 0, CalTestStatusEnum.FAIL);
                Status.UpdateConditionStatus(new GainOperation(), "Level", 5.02, 10, 0, CalTestStatusEnum.PASS);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // Columns are the label padded to 50, then measured to 12, lower to 10, upper to 10,
            // then two spaces and the status. Lower comes before upper even though the call passes
            // upper first.
            string line = "Level".PadRight(50) + "5.02".PadRight(12) + "0".PadRight(10) + "10".PadRight(10) + "  PASS";
            // Both updates are published, but the record keeps only the latest line for the label
            // "Level".
            Assert.Equal(new List<string> { line }, Status.GetRecord(1));
            Assert.Equal("1:" + line, published[1]);
            // TextWriterTraceListener writes the category before the text, which gives the "Debug:
            // " prefix.
            Assert.Contains("Debug: " + line, trace.ToString());
            Assert.Empty(Status.GetRecord(3));
        }

        [Fact]
        public void RecordColumnsUseFewerDigitsUntilTheyFit()
        {
            Status.UpdateConditionStatus(new GainOperation(), "C", -1.23456e-05, 123456.789, -0.00123456, CalTestStatusEnum.FAIL);
            // -1.23456e-05 becomes "-1.2346e-05" in the 12-wide column, -0.00123456 becomes
            // "-0.001235" and 123456.789 becomes "123457", each followed by padding.
            string line = "C".PadRight(50) + "-1.2346e-05 " + "-0.001235 " + "123457    " + "  FAIL";
            Assert.Equal(line, Status.GetRecord(1)[0]);
        }

        [Fact]
        public void RecordsAreWrittenWhenOperationCompletes()
        {
            RecordingLogger logger = new RecordingLogger();
            module.Add(logger);
            // This line is recorded before Perform, yet the logger never receives it.
            Status.UpdateConditionStatus(new GainOperation(), "Earlier", 1, 10, 0, CalTestStatusEnum.PASS);
            // 12.5 exceeds the upper limit of 10, so the operation fails.
            Assert.Equal(CalTestStatusEnum.FAIL, module.Perform(1, new object[] { 12.5 }));
            string line = "Level".PadRight(50) + "12.5".PadRight(12) + "0".PadRight(10) + "10".PadRight(10) + "  FAIL\n";
            // On completion the logger receives OpenRecord, then each record line ending in a
            // newline, then CloseRecord.
            Assert.Equal(new List<string> { "open", line, "close" }, logger.Calls);

            module.Complete(3);
            // Operation 3 has no lines, so its completion writes nothing, not even an open and
            // close.
            Assert.Equal(3, logger.Calls.Count);
        }
    }
}
