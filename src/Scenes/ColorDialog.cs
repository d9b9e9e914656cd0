/*
 * A modal dialog lets the user pick a colour method supported by a scene item's target and enter a
 * matching value. On Apply, it writes four timed commands to the gateway over one connection.
 * ExecuteDialog fills the combo box before showing the form, and choosing an entry switches the
 * value editor's type. The result is Ignore when the firmware lacks template support and Abort
 * when connecting or any write throws. Otherwise it is whatever the form returned, including OK
 * with nothing sent when the editor holds no value.
 */
using System;
using System.Windows.Forms;
using BRATAZO.Dalie64PlugIn.Templates;
using System.Collections.Generic;
using System.Threading;
using ValueType = BRATAZO.Dalie64PlugIn.Templates.ValueType;

namespace BRATAZO.Dalie64PlugIn.Scenes
{
	public partial class ColorDialog : Form
	{
		/// <summary>
		/// Stays true until the constructor has finished, so a selection event raised during setup
		/// leaves the value editor alone.
		/// </summary>
		private bool _IgnoreEvent = true;
		private TplValue _Value;

		public ColorDialog()
		{
			InitializeComponent();

			_Value.ValType = ValueType.None;

			lblHeader.Text = Bratazo.LocalizedText.Get("MSG_SCENE_COLOR", "Please select appropriate DT-8 method and afterwards adjust the requested colour value.\nNOTE: This function needs an online connection to the DALI Gateway.");
			btnOK.Text = Bratazo.LocalizedText.Get("BUTTON_APPLY", "Apply");
			btnCancel.Text = Bratazo.LocalizedText.Get("BUTTON_CANCEL", "Cancel");
			Text = Bratazo.LocalizedText.Get("MENU_VIEW_TEMPLATES", "Colour Control");
			_IgnoreEvent = false;
		}

		private void cboxColorFunc_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedIndex is -1 while the list is empty, so the cast only runs on a real
			// selection. Any entry other than the three colour functions leaves the editor's type
			// unchanged.
			if(!_IgnoreEvent && cboxColorFunc.SelectedIndex >= 0)
			{
				// The cast requires each bound item to be a KeyValuePair<TplFunc, string>,
				// matching the Key and Value members set in ExecuteDialog.
				KeyValuePair<TplFunc, string> pair = (KeyValuePair<TplFunc, string>)cboxColorFunc.SelectedItem;
				switch(pair.Key)
				{
					case TplFunc.ColourTemp:
						valueEditor.setValueType(ValueType.TemperaturValue);
						break;
					case TplFunc.ColourXY:
						valueEditor.setValueType(ValueType.XY_Value);
						break;
					case TplFunc.ColourRGBW:
						valueEditor.setValueType(ValueType.RGBW_Value);
						break;
				}
			}
		}

		public static DialogResult ExecuteDialog(SceneItem TheItem, int TheSceneIndex, ContentView TheCaller)
		{
			using(ColorDialog dialog = new ColorDialog())
			{
				bool isGroup = TheItem.Item is Group;
				// A group always offers all three colour types, while a device offers only its own
				// flags. A device reporting no flags falls back to all three, so the list is never
				// built from zero flags.
				ECG.ColorTypeFlags flags = isGroup ? ECG.ColorTypeFlags.XY | ECG.ColorTypeFlags.TC | ECG.ColorTypeFlags.RGBW : ((ECG)TheItem.Item).ColorTypes;
				if(flags == 0)
				{
					flags = ECG.ColorTypeFlags.XY | ECG.ColorTypeFlags.TC | ECG.ColorTypeFlags.RGBW;
				}
				// Binding and selecting index 0 happen after the constructor cleared _IgnoreEvent,
				// so the selection handler can set up the editor for the first entry.
				dialog.cboxColorFunc.DataSource = EnumHelper.ToColorFuncList(flags);
				dialog.cboxColorFunc.DisplayMember = "Value";
				dialog.cboxColorFunc.ValueMember = "Key";
				// With a single method there is nothing to choose, so the box is disabled but
				// still shows that method.
				dialog.cboxColorFunc.Enabled = dialog.cboxColorFunc.Items.Count > 1;
				dialog.cboxColorFunc.SelectedIndex = 0;

				DialogResult dlgResult = dialog.ShowDialog();
				if(dlgResult == DialogResult.OK)
				{
					TplValue value = dialog.valueEditor.Value;
					if(value.ValType != ValueType.None)
					{
						try
						{
							using(IPDeviceConnection conn = new IPDeviceConnection(Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null, Dalie64Controller.Instance.Port, TheCaller.Handle, TheCaller.Device))
							{
								// Nothing is written unless the firmware reports template support.
								if(Dalie64Controller.Instance.GetFirmware(conn).HasTemplates)
								{
									// select scene
									byte[] recallSceneCommand = new byte[] { 7, (byte)TheSceneIndex, 0x00 };
									conn.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, recallSceneCommand, 1);

									// Each write is followed by a fixed pause of 300, 300 and 1200
									// ms. This blocks the calling thread for about 1.8 s before
									// the final write.
									Thread.Sleep(300);

									// set level
									if(isGroup)
									{
										// The index is cast unchecked to byte, so an index above
										// 255 keeps only its low byte.
										byte[] setLevelGrpCommand = new byte[] { 8, (byte)TheItem.Item.Index, TheItem.Value };
										conn.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, setLevelGrpCommand, 1);
									}
									else
									{
										byte[] setLevelDevCommand = new byte[] { 11, (byte)TheItem.Item.Index, TheItem.Value };
										conn.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, setLevelDevCommand, 1);
									}

									Thread.Sleep(300);

									// set colour
									byte[] cmdData = new byte[8];
									// The layout is: byte 0 is the selected TplFunc code, bytes 1
									// to 4 hold the value, byte 5 is the item index, and byte 6 is
									// 2 for a group or 1 for a device. valBytes must hold at most
									// 4 bytes, because bytes 5 to 7 are written after the copy.
									// For example, a 2-byte value fills bytes 1 and 2, and bytes 3
									// and 4 stay zero.
									byte[] valBytes = TplCmd.getValueBytes(value);
									cmdData[0] = (byte)((KeyValuePair<TplFunc, string>)dialog.cboxColorFunc.SelectedItem).Key;
									Array.Copy(valBytes, 0, cmdData, 1, valBytes.Length);
									cmdData[5] = (byte)TheItem.Item.Index;
									cmdData[6] = (byte)(isGroup ? 2 : 1);
									cmdData[7] = 0x00; // DATA
									conn.WriteProperty(DeviceConnection.PropertyType.PropertyTypeExtCommand, cmdData, 1);
									
									Thread.Sleep(1200);

									// store scene
									byte[] storeSceneCommand = new byte[] { 6, (byte)TheSceneIndex, 0x00 };
									conn.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, storeSceneCommand, 1);

								}
								else
								{
									// missing firmware support!
									dlgResult = DialogResult.Ignore;
								}
							}
						}
						catch
						{
							// Any exception maps to Abort only. Commands already written before
							// the failure are not undone.
							dlgResult = DialogResult.Abort;
						}
					}
				}
				return dlgResult;
			}
		}
	}
}
