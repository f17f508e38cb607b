/*
 * Base component for the services: it finds sibling services through its site, and its two
 * operation hooks, which the module subscribes to its events when the service is added, do nothing
 * until overridden.
 */
using System.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    public class CalTestService : Component
    {

        #region Properties

        public virtual IConfigurationService ConfigurationService
        {
            // Works only once the component has been sited by a container, because Site is null
            // before that.
            get { return (IConfigurationService)Site.GetService(typeof(IConfigurationService)); }
        }

        #endregion

        public virtual void OperationStarted(int operationNum)
        {
        }

        public virtual void OperationComplete(int operationNum)
        {
        }
    }
}
