/*
 * Debug-only logging and assertion helpers on top of Unity's Debug class. Each public static entry
 * point builds a fresh S8Debug, which formats the message by turning every argument into text and
 * hands the result to a Unity log method. Collections and plain objects are expanded recursively:
 * dictionaries by entry, lists by item, other objects by reflected instance fields. A failed
 * assertion also spawns a persistent GameObject whose S8AssertHelper draws a centred text box
 * until the screen is clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Belsavel.Core
{
  public class S8Debug
  {
    /// <summary>
    /// Checked at run time together with Debug.isDebugBuild, so output can be muted even in a debug
    /// build.
    /// </summary>
    public static bool loggingEnabled = true;
    #region Debugging methods

    /// <summary>
    /// With Conditional("DEBUG"), the compiler drops calls from code built without DEBUG, including
    /// the evaluation of their arguments.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Log(string rawMessage, params object[] args)
    {
      // A new instance per call gives each message its own already-printed set, so objects shown
      // in earlier messages are expanded again.
      var self = new S8Debug();
      self.LogValue(rawMessage, Debug.Log, args);
    }

    [Conditional("DEBUG")]
    public static void LogWarning(string rawMessage, params object[] args)
    {
      var self = new S8Debug();
      self.LogValue(rawMessage, Debug.LogWarning, args);
    }

    [Conditional("DEBUG")]
    public static void LogError(string rawMessage, params object[] args)
    {
      var self = new S8Debug();
      self.LogValue(rawMessage, Debug.LogError, args);
    }

    [Conditional("DEBUG")]
    public static void LogFeature(string featureName, string rawMessage, params object[] args)
    {
      var self = new S8Debug();
      string formattedString = self.FormatFeatureString(featureName, rawMessage);
      self.LogValue(formattedString, Debug.Log, args);
    }

    [Conditional("DEBUG")]
    public static void Assert(bool condition, string rawMessage, params object[] args)
    {
      if (condition)
        return;

      var self = new S8Debug();
      self.AssertValue(condition, rawMessage, args);
      // Besides the on-screen dialog, the failure message also goes to the console as a warning.
      new S8Debug().LogValue(rawMessage, Debug.LogWarning, args);
    }

    [Conditional("DEBUG")]
    public static void AssertFeature(string featureName, bool condition, string rawMessage, params object[] args)
    {
      if (condition)
        return;

      var self = new S8Debug();
      self.AssertValue(condition, rawMessage, args);
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Formatting happens only inside the guard, so a muted build skips reflection over the
    /// arguments.
    /// </summary>
    void LogValue(string rawMessage, Action<string> logMethod, params object[] args)
    {
      if (Debug.isDebugBuild && loggingEnabled)
      {
        string formattedString = FormatLogString(rawMessage, args);
        logMethod(formattedString);
      }
    }

    void AssertValue(bool condition, string rawMessage, params object[] args)
    {
      if (Debug.isDebugBuild && loggingEnabled && !condition)
      {
        string formattedString = FormatLogString(rawMessage, args);

        // The dialog lives on its own GameObject; it is created only when the condition is false,
        // so Setup always arms the dialog.
        var gameObject = new GameObject("S8Assert");
        var assertHelper = gameObject.AddComponent<S8AssertHelper>();
        assertHelper.Setup(condition, formattedString);
      }
    }

    string FormatLogString(string rawMessage, params object[] args)
    {
      // A null args array leaves the message as is. An empty one still goes through String.Format,
      // so braces in the message must be escaped.
      if (args == null)
      {
        return rawMessage;
      }

      var argStrings = new string[args.Length];
      for (int i = 0; i < args.Length; i++)
      {
        argStrings[i] = Description(args[i]);
      }

      // The string array is passed as the format arguments, so each {n} takes the nth description.
      string finalString = String.Format(rawMessage, argStrings);
      return finalString;
    }

    string Description(object obj)
    {
      if (obj == null)
      {
        return "<null>";
      }

      if (obj.GetType().IsPrimitive || obj is string || obj is decimal)
      {
        return obj.ToString();
      }

      // Seen containers and objects fall back to ToString, which stops endless recursion on cyclic
      // references within one message.
      if (AlreadyPrinted(obj))
      {
        return obj.ToString();
      }

      MarkAsPrinted(obj);

      if (obj is IDictionary)
      {
        return DictionaryDescription((IDictionary)obj);
      }

      if (obj is IList)
      {
        return ListDescription((IList)obj);
      }

      return ObjectDescription(obj);
    }

    /// <summary>
    /// Uses default equality, so two distinct objects that compare equal share one entry.
    /// </summary>
    private HashSet<object> _alreadyPrintedSet;
    private S8Debug() 
    {
      _alreadyPrintedSet = new HashSet<object>();
    }
    
    bool AlreadyPrinted(object obj)
    {
      return _alreadyPrintedSet.Contains(obj);
    }

    void MarkAsPrinted(object obj)
    {
      _alreadyPrintedSet.Add(obj);
    }

    string ObjectDescription(object obj)
    {
      var type = obj.GetType();
      // Output looks like "Name {\nfield = value,\n}", with nested values expanded through
      // Description.
      string finalString = type.FullName + " {\n";
      foreach (FieldInfo info in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
      {
        finalString += String.Format("{0} = {1}", info.Name, Description(info.GetValue(obj)) + ",\n");
      }
      finalString += "}";
      return finalString;
    }

    string DictionaryDescription(IDictionary dict)
    {
      string finalString = "{\n";
      foreach (DictionaryEntry entry in dict)
      {
        // Keys use ToString directly; only values are expanded.
        finalString += String.Format("{0} = {1}", entry.Key.ToString(), Description(entry.Value)) + ",\n";
      }
      finalString += "}";
      return finalString;
    }

    string ListDescription(IList list)
    {
      string finalString = "[\n";
      foreach (object obj in list)
      {
        finalString += Description(obj) + ",\n";
      }
      finalString += "]";
      return finalString;
    }

    string FormatFeatureString(string featureName, string rawMessage)
    {
      string hexColorString = HexColorForFeature(featureName);
      string formattedString = String.Format("<color={0}><b>{1}: </b>{2}</color>", hexColorString, featureName, rawMessage);
      return formattedString;
    }

    string HexColorForFeature(string featureName)
    {
      // Each byte of the hash picks one channel. For a hash of 0x00123456: red 0x12, green 0x34
      // (52) clamped up to 155 (0x9B), blue 0x56, giving "#129B56".
      int rgbHashValue = featureName.GetHashCode();
      int red = (rgbHashValue & (255 << 16)) >> 16;
      int green = Mathf.Clamp((rgbHashValue & (255 << 8)) >> 8, 155, 255);
      int blue = (rgbHashValue & 255) >> 0;
      const string hexColorTemplate = "#{0}{1}{2}";

      return String.Format(hexColorTemplate, red.ToString("X2"), green.ToString("X2"), blue.ToString("X2"));
    }
    #endregion

    class S8AssertHelper : MonoBehaviour
    {
      const float kS8AssertDialogWidthPercent = 50f;
      const float kS8AssertDialogHeightPercent = 30f;
      string _text;
      /// <summary>
      /// Starts true, so a helper never passed a false condition destroys itself on its first
      /// OnGUI.
      /// </summary>
      bool _assertCondition = true;

      void Awake()
      {
        GameObject.DontDestroyOnLoad(gameObject);
      }
      
      void OnGUI()
      {
        if (_assertCondition)
        {
          Destroy(gameObject);
          return;
        }

        float width = Screen.width * kS8AssertDialogWidthPercent*.01f;
        float height = Screen.height * kS8AssertDialogHeightPercent*.01f;
        float x = (Screen.width - width)/2;
        float y = (Screen.height - height)/2;

        var textStyle = GUI.skin.textArea;
        textStyle.alignment = TextAnchor.MiddleCenter;
        GUI.TextArea(new Rect(x, y, width, height), _text, textStyle);

        var backgroundColor = GUI.backgroundColor;
        GUI.backgroundColor = Color.clear;
        // A transparent full-screen button drawn after the text area closes the dialog on a click
        // anywhere.
        if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), string.Empty))
        {
          Destroy(gameObject);
        }
        GUI.backgroundColor = backgroundColor;
      }

      public void Setup(bool condition, string text)
      {
        _assertCondition = condition;
        _text = text;
      }
    }
  }
}
