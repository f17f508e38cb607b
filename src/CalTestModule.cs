using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// Hosts operation instances and services as sited components. Services are found by type
    /// through the sites, and a default is created when none is present.
    /// </summary>
    [DesignerCategory("Code")]
    public abstract class CalTestModule : IContainer, System.IDisposable
    {
        private Dictionary<int, CalTestAlgorithmAttribute> mAlgorithmsAttributes;
        private Dictionary<string, System.Windows.Forms.Control> mPanels;
        private List<ISite> mSites;
        private List<IComponent> mComponentList;
        /// <summary>
        /// Filled by subclasses through the getter; no setter is provided.
        /// </summary>
        private Dictionary<string, List<string>> mExpectedFlagsAndValues = new Dictionary<string, List<string>>();

        /// <summary>
        /// Constructor for this class
        /// </summary>
        public CalTestModule()
        {
            // Assigns the lock again, replacing the object already created by the field
            // initializer.
            mLockObject = new object();
        }


        #region IContainer Implementation
        /// <summary>
        /// This performs the operation
        /// </summary>
        /// <param name="operationID">The ID of the operation to perform</param>
        /// <param name="vars">The variables used in the operation</param>
        /// <returns></returns>
        public abstract CalTestStatusEnum Perform(int operationID, object[] vars);

        [Browsable(false)]
        private Dictionary<int, CalTestAlgorithmAttribute> AlgorithmsAttributes
        {
            get
            {
                if (mAlgorithmsAttributes == null)
                {
                    // Assemblies are scanned on first use only; the result is cached for the life
                    // of the module.
                    mAlgorithmsAttributes = GetAllPossibleAlgorithms();
                }
                return mAlgorithmsAttributes;
            }
        }

        protected virtual Dictionary<int, CalTestAlgorithmAttribute> GetAllPossibleAlgorithms()
        {
            Dictionary<int, CalTestAlgorithmAttribute> retList = new Dictionary<int, CalTestAlgorithmAttribute>();
            // Only the assembly of the concrete module subclass is scanned, not this framework's
            // assembly.
            foreach (Type currType in this.GetType().Assembly.GetTypes())
            {
                //Get any custom attributes for this subtype
                Object[] attributes = currType.GetCustomAttributes(typeof(CalTestAlgorithmAttribute), true);
                //If the length of the attributes is greater than zero then it has custom attributes and then
                //we add to the list. 
                if (attributes.Length > 0)
                {
                    CalTestAlgorithmAttribute attribute = (CalTestAlgorithmAttribute)(attributes[0]);
                    // Sets Type on the shared attribute instance returned by reflection, which the
                    // later lookups rely on.
                    attribute.Type = currType;
                    // If two types share an operation number, the one the loader returns first
                    // wins.
                    if (!retList.ContainsKey(attribute.OperationNumber))
                    {
                        retList.Add(attribute.OperationNumber, attribute);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Gets the panels associated with the module
        /// </summary>
        public virtual Dictionary<string, System.Windows.Forms.Control> Panels
        {
            get
            {
                if (mPanels == null)
                {
                    mPanels = new Dictionary<string, System.Windows.Forms.Control>();
                }
                return mPanels;
            }
        }

        /// <summary>
        /// Gets a collection of the flags expected to be called by this cal 
        /// module with a List<string> of the acceptable values
        /// </summary>
        public virtual Dictionary<string, List<string>> ExpectedFlagsAndValues
        {
            get { return mExpectedFlagsAndValues; }
        }

        /// <summary>
        /// This will return the operations contained as a list of integers
        /// </summary>
        /// <returns></returns>
        public virtual List<int> GetOperationsIDs()
        {
            List<int> operations = new List<int>();
            foreach (CalTestAlgorithmAttribute attribute in AlgorithmsAttributes.Values)
            {
                // FilterOperations returning true hides an operation. This overload returns the
                // IDs unsorted, in dictionary order.
                if (!FilterOperations(attribute, attribute.Type))
                {
                    operations.Add(attribute.OperationNumber);
                }
            }
            return operations;
        }

        /// <summary>
        /// This will return the operations contained as a list of integers
        /// </summary>
        /// <returns></returns>
        public virtual List<int> GetOperationIDs(OperationTypeEnum type)
        {
            List<int> operations = new List<int>();
            foreach (CalTestAlgorithmAttribute attribute in AlgorithmsAttributes.Values)
            {
                if (attribute.OperationType == type &&
                    !FilterOperations(attribute, attribute.Type))
                    operations.Add(attribute.OperationNumber);
            }
            operations.Sort();
            return operations;
        }

        protected abstract bool FilterOperations(CalTestAlgorithmAttribute info, Type t);

        /// <summary>
        /// Gets the devices that a given operation ID requires with each entry as a string
        /// </summary>
        /// <param name="operationID"></param>
        /// <returns></returns>
        public virtual List<string> GetOperationDevices(int operationID)
        {
            // An unknown operation ID throws KeyNotFoundException, and the same holds for the
            // lookups below.
            return AlgorithmsAttributes[operationID].RequiredDevices;
        }

        /// <summary>
        /// Gets the name associated with the operation
        /// </summary>
        /// <param name="operationID"></param>
        /// <returns></returns>
        public virtual string GetOperationName(int operationID)
        {
            return AlgorithmsAttributes[operationID].OperationName;
        }

        /// <summary>
        /// Gets the name of the group that the operation cal test falls in
        /// </summary>
        /// <param name="operationID"></param>
        /// <returns></returns>
        public virtual string GetOperationGroupName(int operationID)
        {
            return AlgorithmsAttributes[operationID].GroupName;
        }

        /// <summary>
        /// The action the module takes upon failure of this operation
        /// </summary>
        /// <param name="operationID"></param>
        /// <returns></returns>
        public virtual OperationRecoverTypeEnum GetOperationRecoverType(int operationID)
        {
            return AlgorithmsAttributes[operationID].RecoverType;
        }

        /// <summary>
        /// This method fetches an instance of the operation
        /// that is loaded into memory and ready for calling.
        /// </summary>
        /// <param name="operationID"></param>
        /// <returns></returns>
        public virtual object GetCalTestAlgorithm(int operationID)
        {
            // Each call creates and sites a new instance. The type must have a public
            // parameterless constructor and implement IComponent.
            IComponent comp = (IComponent)Activator.CreateInstance(AlgorithmsAttributes[operationID].Type);
            // Adding sites the instance, so its Site resolves services from this module.
            this.Add(comp);
            return comp;
        }

        public virtual object GetService(System.Type serviceType)
        {
            IComponent service = null;
            //Okay, we need to search through the container for a component of the correct type.
            if (ComponentList.Count > 0)
            {
                foreach (IComponent component in ComponentList)
                {
                    // The first component in site order that matches wins, so a configured service
                    // must be added before anything else of that type is requested.
                    if (serviceType.IsAssignableFrom(component.GetType()))
                    {
                        service = component;
                        break;
                    }
                }
            }

            if (service == null)
            {
                // The service argument is null here, and an unknown type stays null and is not
                // added.
                service = GetDefaultService(serviceType, service);
                if (service != null)
                {
                    // Adding the default caches it, so later requests return the same instance.
                    this.Add(service);
                }
            }
            return service;
        }

        protected virtual IComponent GetDefaultService(System.Type serviceType, IComponent service)
        {
            //Now, here we are left with doing implementations. Neither of them were configured
            if (typeof(ISequenceService).IsAssignableFrom(serviceType) ||
                typeof(SequenceService).IsAssignableFrom(serviceType))
            {
                service = new SequenceService();
            }
            else if (typeof(ILoggingService).IsAssignableFrom(serviceType) ||
                typeof(LoggingService).IsAssignableFrom(serviceType))
            {
                service = new LoggingService();
            }
            else if (typeof(IConfigurationService).IsAssignableFrom(serviceType) ||
                typeof(ConfigurationService).IsAssignableFrom(serviceType))
            {
                service = new ConfigurationService();
            }
            else if (typeof(IDUTInfoService).IsAssignableFrom(serviceType) ||
                typeof(DUTInfoService).IsAssignableFrom(serviceType))
            {
                service = new DUTInfoService();
            }
            else if (typeof(IStatusService).IsAssignableFrom(serviceType) ||
                typeof(StatusService).IsAssignableFrom(serviceType))
            {
                service = new StatusService();
            }
            else if (typeof(IDatapointService).IsAssignableFrom(serviceType) ||
                typeof(DatapointService).IsAssignableFrom(serviceType))
            {
                service = new DatapointService();
            }
            else if (typeof(IEquipmentService).IsAssignableFrom(serviceType) ||
                typeof(EquipmentService).IsAssignableFrom(serviceType))
            {
                service = new EquipmentService();
            }
            return service;
        }

        /// <summary>
        /// Adds the component to the list
        /// </summary>
        /// <param name="component">The component to add</param>
        public virtual void Add(IComponent component)
        {
            Add(component, null);
        }

        /// <summary>
        /// Adds a component to the backing list
        /// </summary>
        /// <param name="component">The component to be added to the container</param>
        /// <param name="name">The name of the component</param>
        public void Add(IComponent component, string name)
        {
            lock (this.mLockObject)
            {
                if (component != null)
                {
                    ISite oldSite = component.Site;
                    // A component already sited in this container is left alone, so adding it
                    // twice neither duplicates it nor subscribes its handlers twice.
                    if (oldSite == null || oldSite.Container != this)
                    {
                        //Okay, this container doesn't have a site initialized, so initialize
                        if (mSites == null)
                        {
                            mSites = new List<ISite>();
                        }

                        ISite newSite = CreateSite(component, name);
                        mSites.Add(newSite);
                        component.Site = newSite;

                        if (component is CalTestService)
                        {
                            // Services are subscribed through the subclass's abstract events, so
                            // service hooks run only if the subclass raises them.
                            OperationComplete += ((CalTestService)component).OperationComplete;
                            OperationStarted += ((CalTestService)component).OperationStarted;
                        }
                        // Clears the cached component list so the next read rebuilds it from the
                        // sites.
                        mComponentList = null;
                    }
                }
            }
        }

        public void Remove(IComponent component)
        {
            lock (mLockObject)
            {
                // Assumes the component was added here and mSites is not null; otherwise this
                // throws.
                mSites.Remove(component.Site);
                component.Site = null;

                if(component is CalTestService)
                {
                    OperationComplete -= ((CalTestService)component).OperationComplete;
                    OperationStarted -= ((CalTestService)component).OperationStarted;
                }
                mComponentList = null;
            }
        }

        /// <summary>
        /// Creates the site for the object
        /// </summary>
        /// <param name="component">The component to be added to the site</param>
        /// <param name="name">The name of the component</param>
        /// <returns></returns>
        protected ISite CreateSite(IComponent component, string name)
        {
            return new Site(component, this, name);
        }

        protected void Dispose(bool disposing)
        {
            // User code requested us to dispose.  Go ahead and do it.  We dispose of the sited
            // components one at a time until none are left.
            if (disposing)
            {
                lock (mLockObject)
                {
                    // Components are disposed from last to first, and each is unsited first so its
                    // Dispose cannot resolve services through this module.
                    while (SiteCount > 0)
                    {
                        ISite site = mSites[SiteCount - 1];
                        site.Component.Site = null;
                        site.Component.Dispose();
                        mSites.Remove(site);
                    }
                    mSites = null;
                    mComponentList = null;
                }
            }
        }

        /// <summary>
        /// Finalization does nothing, because Dispose(false) releases nothing. The public Dispose()
        /// below does not call Dispose(true).
        /// </summary>
        ~CalTestModule()
        {
            Dispose(false);
        }

        private int SiteCount
        {
            get { return ((this.mSites == null) ? 0 : this.mSites.Count); }
        }

        /// <summary>
        /// A snapshot, so later adds and removes do not change it.
        /// </summary>
        public ComponentCollection Components { get { return new ComponentCollection(this.ComponentList.ToArray()); } }

        public List<IComponent> ComponentList
        {
            get
            {
                lock (mLockObject)
                {
                    // The list is rebuilt lazily in site order; GetService relies on that order to
                    // pick the first match.
                    if (mComponentList == null)
                    {
                        mComponentList = new List<IComponent>();
                        for (int i = 0; i < SiteCount; i++)
                        {
                            mComponentList.Add(mSites[i].Component);
                        }
                    }
                    return mComponentList;
                }
            }
        }

        /// <summary>
        /// Disposes of this cal core
        /// </summary>
        public virtual void Dispose()
        {

        }

        private object mLockObject = new object();

        private class Site : ISite
        {
            private IComponent mComponent;
            private CalTestModule mContainer;
            private string mName;

            /// <summary>
            /// This method initializes the object
            /// </summary>
            /// <param name="component"></param>
            /// <param name="container"></param>
            /// <param name="name"></param>
            internal Site(IComponent component, CalTestModule container, string name)
            {
                mComponent = component;
                mContainer = container;
                mName = name;
            }

            public object GetService(Type service)
            {
                // Asking for ISite returns this site; every other request goes to the module's
                // service lookup.
                if (service == typeof(ISite))
                {
                    return this;
                }
                return mContainer.GetService(service);
            }

            public IComponent Component
            {
                get { return mComponent; }
            }

            public IContainer Container
            {
                get { return mContainer; }
            }

            public bool DesignMode
            {
                // Always false, since components are hosted at run time only.
                get { return false; }
            }

            public string Name
            {
                get { return mName; }
                set
                {
                    // Assigns unless the new and current names are both non-null and equal.
                    if (!(value != null && mName != null && value.Equals(mName)))
                    {
                        mName = value;
                    }
                }
            }

        }

        #endregion

        #region Operation Notification Methods
        /// <summary>
        /// Subclasses must raise these events around each operation; StatusService clears and
        /// writes its records in response to them.
        /// </summary>
        public abstract event OperationStateDelegate OperationStarted;
        public abstract event OperationStateDelegate OperationComplete;
        #endregion

        #region Startup and Teardown..  ie the whole Sequence
        /// <summary>
        /// This function is called before the Sequence's operations are called.
        /// This should be overridden, but should call this version as well.
        /// </summary>
        public virtual void StartSequence()
        {

        }

        /// <summary>
        /// This function is called after the Sequence's operations are called.
        /// This should be overridden, but should call this version as well.
        /// </summary>
        public virtual void EndSequence()
        {

        }

        #endregion

    }
}
