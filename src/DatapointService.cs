/*
 * Default datapoint service: it sets no limits and returns one list, empty at the start, to every
 * caller whatever operation is passed.
 */
using System.Collections.Generic;

namespace Agilent.CalTest.ModuleCommon
{
    public class DatapointService : CalTestService, IDatapointService
    {
        #region IDatapointService Members

        private List<Dictionary<string, object>> mDrivingData = new List<Dictionary<string, object>>();

        public virtual void GetLimits(object operation, Dictionary<string, object> conditions, out double lowerLimit, out double upperLimit)
        {
            // Widest range a double allows, so any finite datum lies within the limits.
            lowerLimit = double.MinValue;
            upperLimit = double.MaxValue;
        }

        public virtual List<Dictionary<string, object>> GetDrivingDataSet(object operation)
        {
            return mDrivingData;
        }
        #endregion
    }

}
