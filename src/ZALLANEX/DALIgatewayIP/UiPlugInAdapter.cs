/*
 * A COM-visible adapter for the host. SetObjects must hand it exactly one IDevice before ShowModal
 * opens MainDialog for that device, and the reference is dropped when the dialog ends. The static
 * _pluginOpen flag is set only while ShowModal runs, so association callbacks can tell changes
 * made inside the dialog from changes made elsewhere. It also copies parameters from a master
 * device to target devices and adds a project-check warning for devices without associations.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using EIBA.Interop.EtecDOM;

using BRATAZO.Dalie64PlugIn;

using System.Threading;
using System.Globalization;
using BRATAZO.Dalie64PlugIn.Comissioning;
using BRATAZO.Dalie64PlugIn.Templates;

namespace ZALLANEX.DALIgatewayIP
{
	/// <summary>
	/// Zallanex D64il plugin code
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("9E58D06D-FDC0-4341-AF7F-A8AE72DBA061")]
	public class UiPlugInAdapter : IDeviceParameterDialogCorrected, IDataPluginDeviceGroupCommunicationEvent, IDataPluginDeviceImportExportEvent, IDataPluginDeviceTransferParameters, IDataPluginProjectCheck
	{
		/// <summary>
		/// Set by SetObjects and cleared in ShowModal's finally, so each ShowModal needs a fresh
		/// SetObjects call.
		/// </summary>
		IDevice _theDevice;
		/// <summary>
		/// Static, so it is shared by every adapter instance. While any instance shows its dialog,
		/// all instances treat association changes as coming from inside the dialog.
		/// </summary>
		static bool _pluginOpen;

		/// <summary>
		/// Applies the host's running language to thread culture, UI culture, application culture,
		/// input language and localized text. Text created later on this thread then follows that
		/// language.
		/// </summary>
		public UiPlugInAdapter()
		{
			CultureInfo culture = new CultureInfo(Ets3Helper.CurrentRunningEts3Language);
			Thread.CurrentThread.CurrentUICulture = culture;
			Thread.CurrentThread.CurrentCulture = culture;
			Application.CurrentCulture = culture;
			InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(culture);
			Bratazo.LocalizedText.LanguageId = culture.TwoLetterISOLanguageName;
		}

		#region IDeviceParameterDialog Members
		/// <summary>
		/// This function is called by the ETSII COM object as an initialising function
		/// </summary>
		public void SetObjects(uint cObjects, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, ArraySubType = UnmanagedType.IUnknown)] object[] theDevice)
		{
			try
			{
				// Both checks throw before the assignment, so a rejected call leaves any earlier
				// _theDevice in place.
				if(cObjects != 1)
				{
					throw new ArgumentException("cObjects must be exactly 1", "cObjects");
				}

				if(!(theDevice[0] is IDevice))
				{
					throw new ArgumentException("the ppUnk object must implement IDevice ", "ppUnk");
				}

				_theDevice = theDevice[0] as IDevice;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Called by the ETSII COM object astart the plugin
		/// </summary>
		public void ShowModal(IntPtr hWndOwner)
		{
			MainDialog dlg = null;
			try
			{
				if(_theDevice == null)
				{
					throw new InvalidOperationException("SetObjects() has not been called! This must be done by ETS 3 previous to this call");
				}

				_pluginOpen = true;

				dlg = new MainDialog();
				dlg.StartForThisDevice(_theDevice, hWndOwner);
			}
			catch(System.Exception e)
			{
				// Every failure, including one from MainDialog, is shown with its stack trace and
				// then rethrown to the host.
				MessageBox.Show(e.Message + Environment.NewLine + e.StackTrace, "Error");
				throw;
			}
			finally
			{
				// Runs on success and on failure, so the flag is cleared and the device released
				// even when the dialog throws.
				if(dlg != null && !dlg.Disposing)
				{
					dlg.Dispose();
				}
				dlg = null;
				_theDevice = null;
				_pluginOpen = false;
			}
		}
		#endregion
		#region ITransferAssociations Members
		public void OnDeleteAssociation(EIBA.Interop.EtecDOM.Association Association)
		{
			if(!_pluginOpen)
			{
				IAssociations ownCol = (IAssociations)((IAssociation)Association).ParentCollection;
				if(ownCol.Count >= 1)
				{
					return;
				}
			}
		}

		public void OnAddAssociation(EIBA.Interop.EtecDOM.Association Association)
		{
			if(!_pluginOpen)
			{
				// Outside the dialog, adding an association fails with this COMException and its
				// error code. While the dialog is open, the addition is allowed.
				throw new COMException("Creating association only allowed inside the parameter dialog", unchecked((int)0x80070005));
			}
		}

		public void OnGroupAddressChanged(EIBA.Interop.EtecDOM.IGroupAddress GroupAddress, int NewAddress, int OldAddress)
		{
		}

		public void OnAssociationSendChanged(EIBA.Interop.EtecDOM.IDeviceCommunicationObject CommObj, EIBA.Interop.EtecDOM.Association NewSend, EIBA.Interop.EtecDOM.Association OldSend)
		{
		}

		public void OnExportDevice(EIBA.Interop.EtecDOM.IDomBaseObject Device, string FileType, string BaseDir, out System.Array AdditionalFiles, out System.Array Temporary)
		{
			// No additional or temporary files are produced on export.
			AdditionalFiles = null;
			Temporary = null;
		}

		public void OnImportDevice(EIBA.Interop.EtecDOM.IDomBaseObject Device, string FileType, string BaseDir)
		{
		}

		/// <summary>
		/// Copies each non-page parameter by matching UniqueNumber in the target. A missing match
		/// throws and stops the copy partway, leaving values already copied in place.
		/// </summary>
		private void CopyParameters(IDevice sourceDevice, IDevice targetDevice)
		{
			foreach(IDeviceParameter parameter in sourceDevice.DeviceParameters)
			{
				if(!parameter.Parameter.IsPageParameter)
				{
					IDeviceParameter targetParam = GetTargetDeviceParameterForThisOne(parameter, targetDevice);
					targetParam.Value = parameter.Value;
				}
			}
		}

		/// <summary>
		/// Linear search: copying n parameters into a device with m parameters takes up to n×m
		/// comparisons. If numbers repeat, the first match wins.
		/// </summary>
		private IDeviceParameter GetTargetDeviceParameterForThisOne(IDeviceParameter sourceParam, IDevice inThisDevice)
		{
			foreach(IDeviceParameter targetParam in inThisDevice.DeviceParameters)
			{
				if(targetParam.Parameter.UniqueNumber == sourceParam.Parameter.UniqueNumber)
				{
					return targetParam;
				}
			}
			throw new ApplicationException("no corresponding device parameter found");
		}

		#region IDataPluginDeviceTransferParameters Members

		/// <summary>
		/// A master or target that is not an IDevice is skipped without notice. The exception for a
		/// missing parameter propagates to the host.
		/// </summary>
		public void TransferParameters(IDomBaseObject Master, IDomBaseCollection TargetDevices, IDomOperationProgress pProgress)
		{
			//copy parameters from this device to all other selected ones and store them in ETS
			if(Master is IDevice)
			{
				if(TargetDevices.Count > 0)
				{
					IDevice sourceDevice = Master as IDevice;
					foreach(object target in TargetDevices)
					{
						// copy the device parameters
						if(target is IDevice)
						{
							IDevice targetDevice = target as IDevice;
							CopyParameters(sourceDevice, targetDevice);
						}
					}
				}
			}
			return;
		}

		public void CanTransferParameters()
		{ }

		#region IDataPluginProjectCheck
		/// <summary>
		/// Stops at the first communication object with an association. Only a device where no
		/// object has one gets a single warning naming it.
		/// </summary>
		public void CheckDevice(EIBA.Interop.EtecDOM.Device Device, ICheckReportError Report)
		{
			bool found = false;
			foreach(IDeviceCommunicationObject commObj in Device.DeviceCommunicationObjects)
			{
				if(commObj.Associations.Count > 0)
				{
					found = true;
					break;
				}
			}

			if(!found)
			{
				Report.ReportError(EtecCheckSeverity.ecsWarning, string.Format("Device '{0}' has no group addresses assigned", Device.Name), Device);
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
