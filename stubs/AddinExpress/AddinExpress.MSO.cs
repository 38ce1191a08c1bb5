// Stand-in for Add-in Express (AddinExpress.MSO), the framework that loads the add-in into Excel.
// Only the types and members SheetAddinModule(.Designer).cs use, plus what stubs/ExcelHost needs to drive
// them: HostApplication's setter, PerformClick on the buttons and RaiseWorkbookBeforeClose.
// Controls made with new X(container) add themselves to it, so the host finds them in GetContainer().
namespace AddinExpress.MSO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public enum ADXRibbons { msrExcelWorkbook = 1 }

    public enum ADXRibbonXControlSize { ADXRibbonXControlSizeLarge = 1 }

    public enum ADXOfficeHostApp { ohaExcel = 1 }

    public enum ADXMsoButtonStyle { adxMsoButtonIconAndCaption = 3 }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public class ADXHostBeforeActionEventArgs : EventArgs
    {
    }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXClick_EventHandler(object sender);

    public delegate void ADXHostBeforeAction_EventHandler(object sender, ADXHostBeforeActionEventArgs e);

    public class ADXAddinModule : Component
    {
        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public static ADXAddinModule CurrentInstance { get; private set; }

        public string AddinName { get; set; }

        public bool RegisterForAllUsers { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        /// <summary>The host's application object (Excel's _Application); set by the host after creating the module.</summary>
        public object HostApplication { get; set; }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls()
        {
        }

        public static void ADXRegister(Type type)
        {
        }

        public static void ADXUnregister(Type type)
        {
        }
    }

    public class ADXRibbonTab : Component
    {
        public ADXRibbonTab(IContainer container) { container?.Add(this); }

        public string Caption { get; set; }

        public string Id { get; set; }

        public ADXRibbons Ribbons { get; set; }

        public List<ADXRibbonGroup> Controls { get; } = new List<ADXRibbonGroup>();
    }

    public class ADXRibbonGroup : Component
    {
        public ADXRibbonGroup(IContainer container) { container?.Add(this); }

        public bool AutoScale { get; set; }

        public string Caption { get; set; }

        public string Id { get; set; }

        public Color ImageTransparentColor { get; set; }

        public ADXRibbons Ribbons { get; set; }

        public List<ADXRibbonButton> Controls { get; } = new List<ADXRibbonButton>();
    }

    public class ADXRibbonButton : Component, IRibbonControl
    {
        public ADXRibbonButton(IContainer container) { container?.Add(this); }

        public string Caption { get; set; }

        public Image Glyph { get; set; }

        public string Id { get; set; }

        public Color ImageTransparentColor { get; set; }

        public ADXRibbons Ribbons { get; set; }

        public ADXRibbonXControlSize Size { get; set; }

        public string SuperTip { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>Called by the host when the user clicks the button.</summary>
        public void PerformClick()
        {
            OnClick?.Invoke(this, this, false);
        }
    }

    public class ADXExcelAppEvents : Component
    {
        public ADXExcelAppEvents(IContainer container) { container?.Add(this); }

        public event ADXHostBeforeAction_EventHandler WorkbookBeforeClose;

        /// <summary>Called by the host before it closes a workbook.</summary>
        public void RaiseWorkbookBeforeClose()
        {
            WorkbookBeforeClose?.Invoke(this, new ADXHostBeforeActionEventArgs());
        }
    }

    public class ADXContextMenu : Component
    {
        public ADXContextMenu(IContainer container) { container?.Add(this); }

        public ADXOfficeHostApp SupportedApp { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        /// <summary>Excel's command bar the items join: "Cell", "Row" or "Column".</summary>
        public string CommandBarName { get; set; }

        public string CommandBarTag { get; set; }

        public bool Temporary { get; set; }

        public int UpdateCounter { get; set; }

        public List<ADXCommandBarButton> Controls { get; } = new List<ADXCommandBarButton>();
    }

    public class ADXCommandBarButton : Component
    {
        public ADXCommandBarButton(IContainer container) { container?.Add(this); }

        public string Caption { get; set; }

        public string ControlTag { get; set; }

        public ImageList ImageList { get; set; }

        /// <summary>Index into <see cref="ImageList"/>; -1 for none.</summary>
        public int Image { get; set; } = -1;

        public Color ImageTransparentColor { get; set; }

        public ADXMsoButtonStyle Style { get; set; }

        public bool Temporary { get; set; }

        public int UpdateCounter { get; set; }

        public event ADXClick_EventHandler Click;

        /// <summary>Called by the host when the user clicks the menu item.</summary>
        public void PerformClick()
        {
            Click?.Invoke(this);
        }
    }
}
