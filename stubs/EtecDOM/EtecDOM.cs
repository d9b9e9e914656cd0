// Stand-in for the engineering host's interop API (EIBA.Interop.EtecDOM): only the interfaces and
// members that the plug-in calls. The host itself is not rebuilt; Device.cs holds plain in-memory
// classes that implement these interfaces.
using System;
using System.Collections;

namespace EIBA.Interop.EtecDOM
{
    public interface IDomBaseObject
    {
    }

    public interface IDomBaseCollection : IEnumerable
    {
        int Count { get; }
    }

    public interface IDomOperationProgress
    {
    }

    public interface IGroupAddress : IDomBaseObject
    {
    }

    public interface IParameter
    {
        bool IsPageParameter { get; }
        int UniqueNumber { get; }
    }

    public interface IDeviceParameter : IDomBaseObject
    {
        string Name { get; }
        object Value { get; set; }
        IParameter Parameter { get; }
    }

    public interface IAssociations : IDomBaseCollection
    {
    }

    public interface IAssociation : IDomBaseObject
    {
        IDomBaseCollection ParentCollection { get; }
    }

    public interface IDeviceCommunicationObject : IDomBaseObject
    {
        IAssociations Associations { get; }
    }

    public interface IDevice : IDomBaseObject
    {
        string Name { get; }
        IDomBaseCollection DeviceParameters { get; }
        IDomBaseCollection DeviceCommunicationObjects { get; }
    }

    public enum EtecCheckSeverity
    {
        ecsWarning = 1
    }

    public interface ICheckReportError
    {
        void ReportError(EtecCheckSeverity severity, string text, object source);
    }

    public interface IDeviceParameterDialogCorrected
    {
        void SetObjects(uint cObjects, object[] ppUnk);
        void ShowModal(IntPtr hWndOwner);
    }

    public interface IDataPluginDeviceGroupCommunicationEvent
    {
        void OnDeleteAssociation(Association association);
        void OnAddAssociation(Association association);
        void OnGroupAddressChanged(IGroupAddress groupAddress, int newAddress, int oldAddress);
        void OnAssociationSendChanged(IDeviceCommunicationObject commObj, Association newSend, Association oldSend);
    }

    public interface IDataPluginDeviceImportExportEvent
    {
        void OnExportDevice(IDomBaseObject device, string fileType, string baseDir, out Array additionalFiles, out Array temporary);
        void OnImportDevice(IDomBaseObject device, string fileType, string baseDir);
    }

    public interface IDataPluginDeviceTransferParameters
    {
        void TransferParameters(IDomBaseObject master, IDomBaseCollection targetDevices, IDomOperationProgress progress);
        void CanTransferParameters();
    }

    public interface IDataPluginProjectCheck
    {
        void CheckDevice(Device device, ICheckReportError report);
    }
}
