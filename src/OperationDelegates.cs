/*
 * Enums and delegate signatures shared by the algorithm attribute, the module and its services.
 */
namespace Agilent.CalTest.ModuleCommon
{
    public enum OperationRecoverTypeEnum
    {
        OPERATION_RECOVER_NOACTION,
        OPERATION_RECOVER_PRESET
    }

    public enum CalTestStatusEnum
    {
        PASS,
        FAIL,
        ABORTED,
        INCOMPLETE,
        COMPLETE,
        NOTRUN
    }

    public enum OperationTypeEnum
    {
        FULL
    }

    public delegate void VoidDelegate();

    public delegate void ResultPublishedDelegate(int operationNumber, string resultString);

    /// <summary>
    /// The int is the operation number, and the module raises events of this type to notify its
    /// sited services.
    /// </summary>
    public delegate void OperationStateDelegate(int operationID);
}
