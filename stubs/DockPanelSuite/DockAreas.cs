// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking): the places a DockContent allows.
using System;

namespace WeifenLuo.WinFormsUI.Docking
{
    [Flags]
    public enum DockAreas
    {
        Float = 1,
        DockLeft = 2,
        DockRight = 4
    }
}
