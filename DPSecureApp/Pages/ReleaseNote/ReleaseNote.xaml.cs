/*
 * Builds the release-note panel for one drive model. The model's entries are looked up in
 * FirmwareManager's parsed release-note content. For each entry, a ReleaseNoteUnit is filled with
 * version, date and numbered notes in the user's language, and added to releaseNoteInfo in list
 * order.
 */
using static DriveProBody.DPBClass;
using DriveProBody.DPBGlobalVar;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DPSecureApp.Pages.ReleaseNote
{
    /// <summary>
    /// Interaction logic for ReleaseNote.xaml
    /// </summary>
    public partial class ReleaseNote : UserControl
    {
        public ReleaseNote(String modelName)
        {
            InitializeComponent();

            String language = global_var.UserLanguage;
            List<FirmwareManager.FirmwareReleaseNoteInfo> releaseNoteSet;
            // An unknown model returns before the Clear below, so releaseNoteInfo keeps whatever
            // the XAML declared.
            if (!FirmwareManager.releaseNoteIniContent.DriveProBody.TryGetValue(modelName, out releaseNoteSet))
                return;

            // This needs at least one entry. Only entry 0 is checked for the user's language; if
            // it lacks it, every entry is read with en-US.
            FirmwareManager.FirmwareReleaseNoteInfo lastestReleaseNoteInfo = releaseNoteSet[0];
            ReleaseNoteUnit releaseNoteUnit = null;

            String releaseVersionText = DPSecureApp.Resources.Resources.strVersion;
            String releaseDateText = DPSecureApp.Resources.Resources.strDate;
            if (!lastestReleaseNoteInfo.note.ContainsKey(language))
                language = "en-US"; 

            // Info[]: Clear children
            releaseNoteInfo.Children.Clear();

            for (int i = 0; i < releaseNoteSet.Count; ++i)
            {
                FirmwareManager.FirmwareReleaseNoteInfo newReleaseNoteInfo = releaseNoteSet[i];

                releaseNoteUnit = new ReleaseNoteUnit();
                releaseNoteUnit.releaseVersion.Text = releaseVersionText + " " + newReleaseNoteInfo.version;
                releaseNoteUnit.releaseDate.Text = releaseDateText + " " + newReleaseNoteInfo.date;
                // Content starts with a newline, then has one numbered line per note; notes ["Fix
                // A","Add B"] give "\n1. Fix A\n2. Add B\n".
                releaseNoteUnit.releaseContent.Text += "\n";

                List<string> releaseNoteContentList = newReleaseNoteInfo.note[language];
                for (int noteIndex = 0; noteIndex < releaseNoteContentList.Count; ++noteIndex)
                {
                    releaseNoteUnit.releaseContent.Text += (noteIndex + 1).ToString();
                    releaseNoteUnit.releaseContent.Text += ". ";
                    releaseNoteUnit.releaseContent.Text += releaseNoteContentList[noteIndex];
                    releaseNoteUnit.releaseContent.Text += "\n";
                }

                // Every unit except the last shows its rule, so rules only sit between entries.
                if (i != releaseNoteSet.Count - 1)
                {
                    releaseNoteUnit.HRule.Visibility = Visibility.Visible;
                }
                releaseNoteInfo.Children.Add(releaseNoteUnit);
            }
        }
    }
}
