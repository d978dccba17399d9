/*
 * Declares the delegate types used for the plugin's callbacks: data-table insert progress, a
 * start, progress and end sequence with two text lines and a maximum and current value, navigation
 * content, and page-load completion and progress.
 */
using QualaTra.P123.Properties;
using System;
using QualaTra.Structs;
using System.Windows.Forms;

namespace QualaTra.P123
{
    public delegate void AddToDataTableProgressEventHandler(object sender, AddToDataTableProgressEventArgs e);
    public delegate void SetStarted();
    public delegate void SetProgress(string text1, string text2, int maxValue, int currentValue);
    public delegate void SetEnded(bool isStopped);
    public delegate void NavigationComplete(String content);
    public delegate void LoadPageComplete(DownloadedContentHeader header, bool isErrors);
    public delegate void LoadPageProgress(DownloadedContentHeader header, int progress);                                                    
}
