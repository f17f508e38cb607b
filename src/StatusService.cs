/*
 * Keeps each operation's results for a run: its overall status and, for each measured condition,
 * one formatted record line. Operations are keyed by the number in their
 * CalTestAlgorithmAttribute, so every operation object passed in must carry that attribute. When
 * the module signals an operation start, that operation's old condition records are dropped; on
 * completion they are written to the logger as one record block.
 */
using System;
using System.Collections.Generic;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.ModuleCommon
{
    public class StatusService : CalTestService, IStatusService
    {
        private Dictionary<int, CalTestStatusEnum> mCalTestStatus = new Dictionary<int, CalTestStatusEnum>();
        /// <summary>
        /// Filled only the first time an operation reports a status; later updates change only
        /// mCalTestStatus.
        /// </summary>
        private Dictionary<int, CalTestAlgorithmAttribute> mCalTestAttribute = new Dictionary<int, CalTestAlgorithmAttribute>();
        /// <summary>
        /// Operation number, then condition name, then the formatted record line.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> mConditionStatus = new Dictionary<int, Dictionary<string, string>>();

        #region IStatusService Members

        private ILoggingService mLogger;
        public ILoggingService Logger
        {
            get
            {
                // Resolved through the site on first use and then cached, so the service must
                // already be sited.
                if (mLogger == null)
                    mLogger = (ILoggingService)Site.GetService(typeof(ILoggingService));
                return mLogger;
            }
        }

        public virtual void UpdateCalTestStatus(object operation, CalTestStatusEnum status)
        {
            // The operation object must carry CalTestAlgorithmAttribute, because its
            // OperationNumber is the key.
            CalTestAlgorithmAttribute attb = CalTestAlgorithmAttribute.GetAttribute(operation);
            if (mCalTestStatus.ContainsKey(attb.OperationNumber))
            {
                mCalTestStatus[attb.OperationNumber] = status;
            }
            else
            {
                mCalTestStatus.Add(attb.OperationNumber, status);
                mCalTestAttribute.Add(attb.OperationNumber, attb);
            }
        }


        public virtual void UpdateConditionStatus(object operation, string condition, double datum, double upperLimit, double lowerLimit, CalTestStatusEnum result)
        {
            int operationNumber = CalTestAlgorithmAttribute.GetAttribute(operation).OperationNumber;
            Dictionary<string, string> conditionStatuses;
            if (!mConditionStatus.TryGetValue(operationNumber, out conditionStatuses))
            {
                conditionStatuses = new Dictionary<string, string>();
                mConditionStatus.Add(operationNumber, conditionStatuses);
            }
            string record = GenerateRecordString(datum, lowerLimit, upperLimit, condition, result);

            //If its already in there, then just update the status and move on.
            if (conditionStatuses.ContainsKey(condition))
            {
                conditionStatuses[condition] = record;
            }
            else
            {
                conditionStatuses.Add(condition, record);
            }
            // Each record also goes to LoggingUtils at debug verbosity and to ResultPublished
            // subscribers, even when it only replaced an earlier record.
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Debug, record);
            if (ResultPublished != null)
                ResultPublished(operationNumber, record);
        }

        public event ResultPublishedDelegate ResultPublished;

        protected virtual string GenerateRecordString(double datum, double lower, double upper, string conditionName, CalTestStatusEnum status)
        {
            // Builds a fixed-width row: the name padded to 50, the datum to 11 and each limit to
            // 9, each followed by a space, then two spaces and the status.
            string retVal = string.Format("{0,-50}", conditionName);

            string temp;
            int significantDigits = 6;
            string resultFormat;
            // Significant digits drop from 6 until the datum plus its space fits in 12 characters
            // or one digit is left; e.g. -1.23456789E-05 gives "-1.23457E-05 " (13), so g5 gives
            // "-1.2346E-05 " (12) and the loop stops.
            do
            {
                resultFormat = "{0,-11:g" + significantDigits + "} ";
                temp = String.Format(resultFormat, datum);
                significantDigits--;
            }
            while (temp.Length > 12 && significantDigits > 0);

            retVal += temp;

            significantDigits = 6;
            // Same narrowing for the lower limit, within 10 characters.
            do
            {
                resultFormat = "{0,-9:g" + significantDigits + "} ";
                temp = String.Format(resultFormat, lower);
                significantDigits--;
            }
            while (temp.Length > 10 && significantDigits > 0);

            retVal += temp;

            significantDigits = 6;
            // Same narrowing for the upper limit, within 10 characters.
            do
            {
                resultFormat = "{0,-9:g" + significantDigits + "} ";
                temp = String.Format(resultFormat, upper);
                significantDigits--;
            }
            while (temp.Length > 10 && significantDigits > 0);

            retVal += temp;


            retVal += String.Format("  {0}", status);

            return retVal;
        }

        public virtual List<string> GetRecord(int operationNumber)
        {
            List<string> retValue = new List<string>();
            if (mConditionStatus.ContainsKey(operationNumber))
            {
                foreach (string s in mConditionStatus[operationNumber].Values)
                {
                    retValue.Add(s);
                }
            }
            return retValue;
        }

        public virtual CalTestStatusEnum GetStatus(int operationNumber)
        {
            if (mCalTestStatus.ContainsKey(operationNumber))
                return mCalTestStatus[operationNumber];
            // Covers operations that never reported a status.
            return CalTestStatusEnum.NOTRUN;
        }
        #endregion

        public override void OperationStarted(int operationNum)
        {
            // Drops the previous run's condition records so that GetRecord returns only this
            // run's; the overall status is kept.
            mConditionStatus.Remove(operationNum);
        }

        public override void OperationComplete(int operationNum)
        {
            List<string> record = GetRecord(operationNum);
            // Nothing is written to the logger when no conditions were recorded.
            if (record.Count > 0)
            {
                Logger.OpenRecord();
                foreach (string conditionRecord in record)
                {
                    Logger.WriteRecord(String.Format("{0}\n", conditionRecord));
                }
                Logger.CloseRecord();
            }
        }
    }
}
