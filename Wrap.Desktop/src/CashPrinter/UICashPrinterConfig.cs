/*
 * A WinForms user control that shows a cash printer configuration in a property grid, checks it on
 * save, and runs print tests against the configured device. LoadPage binds the config to the grid
 * and subscribes to its refresh event so the grid repaints. SavePage and the print methods read
 * prgProperties.SelectedObject, so they depend on LoadPage having bound an object first. Each
 * print method builds a new CashPrinter from the grid's current object and closes it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galviren;
using Galviren.Devices.Printers;
using Tools;
using Tools.ComponentModel.Design;
using Tools.Exception;
using Galviren.Properties;

namespace Wrap.Desktop.CashPrinter
{
	[global::System.Runtime.InteropServices.ComVisible(false)]
	public class UICashPrinterConfig : UserControl
    {
        private IContainer components;

        private Button btnTest;

        private global::Tools.Windows.Forms.PropertyGrid prgProperties;

        private Button btnTextTemplatePrint;

        private ToolTip toolTip1;

        /// <summary>
        /// The resource strings replace the designer's fixed texts, so they must be set after
        /// InitializeComponent has created the buttons and tooltip.
        /// </summary>
        public UICashPrinterConfig()
        {
            InitializeComponent();
            btnTest.Text = Resources.Button_CommunicationTest;
            btnTextTemplatePrint.Text = Resources.Button_PrintTextFormats;
            toolTip1.SetToolTip(btnTextTemplatePrint, Resources.Button_PrintTextFormatsDesc);
        }

        /// <summary>
        /// The cast to IDynamicAttributeManager below throws InvalidCastException if the config
        /// type does not implement it. SetConfigDefaults is set before the object is bound to the
        /// grid.
        /// </summary>
        public void LoadPage<T>(T config) where T : CashPrinterConfig
        {
            if (config == null)
            {
                throw new NullReferenceException("config is null");
            }
            // Colours are copied only when the control already has a parent. Otherwise the
            // designer's colours stay.
            if (Parent != null)
            {
                prgProperties.BackColor = Parent.BackColor;
            }

            if (Parent != null)
            {
                prgProperties.CommandsBackColor = Parent.BackColor;
            }
            // The provider is registered for the config's runtime type before binding, so the grid
            // reads its property descriptors through it. The registration applies to every
            // instance of that type, not only this one.
            TypeDescriptor.AddProvider(new ExpandablePropertiesTypeDescriptionProvider(config.GetType()), config.GetType());
            if (config != null)
            {
                ((IDynamicAttributeManager)config).Refresh();
                ((IDynamicAttributeManager)config).AfterRefresh += UICashPrinterConfig_AfterRefresh;
            }
            config.SetConfigDefaults = true;
            prgProperties.SelectedObject = config;
        }

        private void UICashPrinterConfig_AfterRefresh(object sender, EventArgs e)
        {
            prgProperties.Refresh();
        }

        public T SavePage<T>(T config, ConfigDevice device, DeviceType deviceType) where T : CashPrinterConfig
        {
            // The returned object is whatever the grid holds, not the config argument. It is null
            // if the grid holds a different type.
            T val = prgProperties.SelectedObject as T;
            // Checks run only when there is no device, an active cash-printer device with a
            // non-EET config, or an active EET device with an EET config. For example, an inactive
            // device skips validation and the object is returned unchecked.
            if (device == null || (device.Active && device.DeviceType == DeviceType.CashPrinter && !(val is EETOnlineConfig)) || (device.Active && device.DeviceType == DeviceType.EET && val is EETOnlineConfig))
            {
                if (val.CashPrinterType == CashPrinterType.None)
                {
                    throw new MessageException(Resources.NoPrinterTypePleaseSetIt, TraceEventType.Information, Array.Empty<object>());
                }
                // A whitespace-only printer name counts as missing for the WindowsPrinter
                // communication type.
                if (val.CommType == CashPrinterCommType.WindowsPrinter && string.IsNullOrWhiteSpace(val.PrinterName))
                {
                    throw new MessageException(Resources.NoPrinterNamePleaseSetIt, TraceEventType.Information, Array.Empty<object>());
                }
            }
            return val;
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            Button1Click();
        }

        /// <summary>
        /// Builds a sample receipt that exercises each font attribute. The two font lines use
        /// opposite AlternativeFontType values decided by comparing FontALineLength with
        /// normalFontLineLength. For example, with both at 48, TextTest06 prints in the normal font
        /// and TextTest07 in the alternative one.
        /// </summary>
        public static List<TextItem> GenerateTestText(CashPrinterConfig config, int normalFontLineLength)
        {
            FontAttribute fontAttribute = new FontAttribute
            {
                Bold = true,
                Underline = true,
                DoubleHeight = true
            };

            List<TextItem> list = new List<TextItem>
            {
                new TextItem(Resources.CashPriinter_TextTest01, fontAttribute),
                new TextItem(Resources.CashPriinter_TextTest02 + "\r\n\r\n", null),
                new TextItem(Resources.CashPriinter_TextTest03, fontAttribute),
                new TextItem(Resources.CashPriinter_TextTest04 + "\r\n\r\n\r\n", null),
                new TextItem(Resources.CashPriinter_TextTest05, fontAttribute)
            };
            list.Add(new TextItem(Resources.CashPriinter_TextTest06, new FontAttribute
            {
                AlternativeFontType = config.FontALineLength != normalFontLineLength
            }));
            list.Add(new TextItem(Resources.CashPriinter_TextTest07, new FontAttribute
            {
                AlternativeFontType = config.FontALineLength == normalFontLineLength
            }));
            list.Add(new TextItem(Resources.CashPriinter_TextTest08, new FontAttribute
            {
                Bold = true
            }));
            list.Add(new TextItem(Resources.CashPriinter_TextTest09, new FontAttribute
            {
                DoubleHeight = true
            }));
            list.Add(new TextItem(Resources.CashPriinter_TextTest10, new FontAttribute
            {
                DoubleWidth = true
            }));
            list.Add(new TextItem(Resources.CashPriinter_TextTest11, new FontAttribute
            {
                Underline = true
            }));
            list.Add(new TextItem(Resources.CashPriinter_TextTest12, new FontAttribute
            {
                AlternativeColor = true
            }));
            list.Add(new TextItem("\r\n" + Resources.CashPriinter_TextTest13 + "\r\n\r\n\r\n", null));
            list.Add(new TextItem(Resources.CashPriinter_TextTest14, fontAttribute));
            list.Add(new TextItem(string.Format(Resources.CashPriinter_TextTest15, config.FontALineLength), new FontAttribute
            {
                AlternativeFontType = false
            }));
            List<TextItem> obj = list;
            // The 60-character ruler has an underscore at every tenth position, so where the
            // printed line breaks shows the real characters per line. SuppressStringSplit keeps it
            // as one item so the printer, not the text splitter, does the wrapping.
            TextItem textItem20 = new TextItem("123456789_123456789_123456789_123456789_123456789_123456789_", new FontAttribute
            {
                AlternativeFontType = (config.FontALineLength != normalFontLineLength)
            });
            textItem20.SuppressStringSplit = true;
            obj.Add(textItem20);
            list.Add(new TextItem(string.Format("\r\n" + Resources.CashPriinter_TextTest16, config.FontBLineLength), new FontAttribute
            {
                AlternativeFontType = false
            }));
            List<TextItem> obj2 = list;
            // The second ruler uses the opposite font selection to the first, so it shows the line
            // length of the other font.
            TextItem textItem21 = new TextItem("123456789_123456789_123456789_123456789_123456789_123456789_", new FontAttribute
            {
                AlternativeFontType = (config.FontALineLength == normalFontLineLength)
            });
            textItem21.SuppressStringSplit = true;
            obj2.Add(textItem21);
            list.Add(new TextItem("\r\n" + Resources.CashPriinter_TextTest17 + "\r\n\r\n\r\n", null));
            return list;
        }

        /// <summary>
        /// Button2Click does not catch its own exceptions, so they are shown here as an error box.
        /// </summary>
        private void btnTextTemplatePrint_Click(object sender, EventArgs e)
        {
            try
            {
                Button2Click();
            }
            catch (Exception ex)
            {
                ApplicationStartup.InfoBox.ShowErrorBox(this, ex.Message);
            }
        }

		/// <summary>
		/// Success is reported whenever PrintTestTexts returns without throwing. Any exception
		/// becomes an error box with its message.
		/// </summary>
		public virtual void Button1Click()
		{
			try
			{
				PrintTestTexts();
				ApplicationStartup.InfoBox.ShowInfoBox(this, Resources.CashPrinter_TestSuccess);
			}
			catch (Exception ex)
			{
				ApplicationStartup.InfoBox.ShowErrorBox(this, ex.Message);
			}
		}

		public virtual void Button2Click()
		{
			PrintTemplateTexts();
		}

		public void PrintTestTexts()
		{
			// The printer is built from the grid's current object, so edits not yet saved are
			// used.
			Galviren.Devices.Printers.CashPrinter cashPrinter = new Galviren.Devices.Printers.CashPrinter((IConfigDevice)(prgProperties.SelectedObject as CashPrinterConfig));
			try
			{
				// The test text is printed only when TestDevice returns true.
				if (cashPrinter.TestDevice())
				{
					List<TextItem> textItems = GenerateTestText(cashPrinter.Config, cashPrinter.NormalFontLineLength);
					cashPrinter.PrintFreeText(textItems);
				}
			}
			finally
			{
				// Closing in finally releases the device even when the test or the print throws.
				cashPrinter?.Close();
			}
		}

		public void PrinterOnlineTest()
		{
			Galviren.Devices.Printers.CashPrinter cashPrinter = new Galviren.Devices.Printers.CashPrinter((IConfigDevice)(prgProperties.SelectedObject as CashPrinterConfig));
			try
			{
				// Failures reach the caller only as exceptions.
				cashPrinter.TestDevice(TestType.Online);
			}
			finally
			{
				cashPrinter?.Close();
			}
		}

		public void PrintTemplateTexts()
		{
			Galviren.Devices.Printers.CashPrinter cashPrinter = new Galviren.Devices.Printers.CashPrinter((IConfigDevice)(prgProperties.SelectedObject as CashPrinterConfig));
			try
			{
				cashPrinter.PrintTextFormats(false);
			}
			finally
			{
				cashPrinter?.Close();
			}
		}

		/// <summary>
		/// Exposes the inner controls to hosts and subclasses, which can override Button1Click and
		/// Button2Click.
		/// </summary>
		public System.Windows.Forms.PropertyGrid PropertyGrid => prgProperties;

		public Button Button1 => btnTest;

		public Button Button2 => btnTextTemplatePrint;

        /// <summary>
        /// components owns the tooltip, which is created with that container. The buttons and the
        /// grid are disposed through Controls by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnTest = new System.Windows.Forms.Button();
            this.prgProperties = new global::Tools.Windows.Forms.PropertyGrid();
            this.btnTextTemplatePrint = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btnTest
            // 
            this.btnTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnTest.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnTest.Location = new System.Drawing.Point(5, 251);
            this.btnTest.Margin = new System.Windows.Forms.Padding(4);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(100, 28);
            this.btnTest.TabIndex = 3;
            this.btnTest.Text = "Test kom.";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // prgProperties
            // 
            this.prgProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.prgProperties.CommandsBackColor = System.Drawing.SystemColors.Control;
            this.prgProperties.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.prgProperties.Location = new System.Drawing.Point(1, 2);
            this.prgProperties.Margin = new System.Windows.Forms.Padding(4);
            this.prgProperties.Name = "prgProperties";
            this.prgProperties.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.prgProperties.Size = new System.Drawing.Size(348, 241);
            this.prgProperties.TabIndex = 2;
            // 
            // btnTextTemplatePrint
            // 
            this.btnTextTemplatePrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnTextTemplatePrint.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnTextTemplatePrint.Location = new System.Drawing.Point(113, 251);
            this.btnTextTemplatePrint.Margin = new System.Windows.Forms.Padding(4);
            this.btnTextTemplatePrint.Name = "btnTextTemplatePrint";
            this.btnTextTemplatePrint.Size = new System.Drawing.Size(100, 28);
            this.btnTextTemplatePrint.TabIndex = 6;
            this.btnTextTemplatePrint.Text = "Tlač textov";
            this.toolTip1.SetToolTip(this.btnTextTemplatePrint, "Vytlačí predlohu textov pre konfiguráciu formátovania.");
            this.btnTextTemplatePrint.UseVisualStyleBackColor = true;
            this.btnTextTemplatePrint.Click += new System.EventHandler(this.btnTextTemplatePrint_Click);
            // 
            // UICashPrinterConfig
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.btnTextTemplatePrint);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.prgProperties);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "UICashPrinterConfig";
            this.Size = new System.Drawing.Size(351, 281);
            this.ResumeLayout(false);

        }
    }
}
