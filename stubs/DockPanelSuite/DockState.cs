// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking): where a DockContent is shown.
namespace WeifenLuo.WinFormsUI.Docking
{
    public enum DockState
    {
        Unknown = 0,
        DockRight
    }
}
