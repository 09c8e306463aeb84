using System;
using System.IO;
using HotKeysLib;
using HotkeysToolsLib;

namespace Hotkeys.Updater {
  /// <summary>
  /// Which releases the updater takes.
  /// </summary>
  public enum ReleaseType {
    Stable,
    Experimental,
    Developer
  }

  /// <summary>
  /// The user's update options, kept in the per-user application data folder.
  /// </summary>
  [Serializable]
  public class Options {
    private bool checkForUpdates = true;
    private bool autoUpdate = false;
    private ReleaseType updateReleaseType = ReleaseType.Stable;

    private static string fileName {
      get { return Path.Combine(ToolHelpers.GetApplicationDataPath(), "UpdateOptions.xml"); }
    }

    /// <summary>
    /// The saved options, or the defaults when none were saved.
    /// </summary>
    public static Options GetOptions() {
      Options o = LaxSerialization.LaxDeserialize(fileName) as Options;
      return o != null ? o : new Options();
    }

    public void Save() {
      LaxSerialization.LaxSerialize(this, fileName);
    }

    public bool CheckForUpdates {
      get { return checkForUpdates; }
      set { checkForUpdates = value; }
    }

    public bool AutoUpdate {
      get { return autoUpdate; }
      set { autoUpdate = value; }
    }

    public ReleaseType UpdateReleaseType {
      get { return updateReleaseType; }
      set { updateReleaseType = value; }
    }
  }
}
