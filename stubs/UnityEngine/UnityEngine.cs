// A plain stand-in for the Unity engine, which these machines lack. It holds only the members that
// src/S8Debug.cs calls, and Host.RunGUI, through which a program plays the engine's part.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
  public static class Debug
  {
    // The stand-in plays a development build.
    public static bool isDebugBuild
    {
      get { return true; }
    }

    public static void Log(object message)
    {
      Console.WriteLine(message);
    }

    public static void LogWarning(object message)
    {
      Console.WriteLine("Warning: " + message);
    }

    public static void LogError(object message)
    {
      Console.WriteLine("Error: " + message);
    }
  }

  public static class Mathf
  {
    public static int Clamp(int value, int min, int max)
    {
      return Math.Min(Math.Max(value, min), max);
    }
  }

  public class Object
  {
    public static void Destroy(Object obj)
    {
      GameObject.live.Remove(obj as GameObject);
    }

    // The stand-in loads no scenes, so there is nothing to keep an object across.
    public static void DontDestroyOnLoad(Object target)
    {
    }
  }

  public class GameObject : Object
  {
    internal static readonly List<GameObject> live = new List<GameObject>();
    internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

    public GameObject(string name)
    {
      live.Add(this);
    }

    public T AddComponent<T>() where T : MonoBehaviour, new()
    {
      var component = new T();
      component.gameObject = this;
      components.Add(component);
      component.Send("Awake");
      return component;
    }
  }

  public class MonoBehaviour : Object
  {
    public GameObject gameObject { get; internal set; }

    internal void Send(string message)
    {
      var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (method != null)
        method.Invoke(this, null);
    }
  }

  public static class Screen
  {
    public static int width
    {
      get { return 800; }
    }

    public static int height
    {
      get { return 600; }
    }
  }

  public struct Rect
  {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height)
    {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    public override string ToString()
    {
      return String.Format("({0}, {1}, {2}, {3})", x, y, width, height);
    }
  }

  public struct Color
  {
    public static Color clear
    {
      get { return new Color(); }
    }
  }

  public enum TextAnchor
  {
    UpperLeft,
    MiddleCenter
  }

  public class GUIStyle
  {
    public TextAnchor alignment;
  }

  public class GUISkin
  {
    public GUIStyle textArea = new GUIStyle();
  }

  // The stand-in renderer: it prints what is drawn, and a button is pressed by the pass's tap.
  public static class GUI
  {
    public static GUISkin skin = new GUISkin();
    public static Color backgroundColor;

    public static void TextArea(Rect position, string text, GUIStyle style)
    {
      Console.WriteLine("TextArea " + position + " " + style.alignment + ": " + text);
    }

    public static bool Button(Rect position, string text)
    {
      return Host.tapX >= position.x && Host.tapX < position.x + position.width
        && Host.tapY >= position.y && Host.tapY < position.y + position.height;
    }
  }

  public static class Host
  {
    internal static float tapX, tapY;

    // One GUI pass: each component of each live GameObject gets OnGUI, with the tap if one is given.
    public static void RunGUI(float x = -1, float y = -1)
    {
      tapX = x;
      tapY = y;
      foreach (var gameObject in GameObject.live.ToArray())
      {
        foreach (var component in gameObject.components)
          component.Send("OnGUI");
      }
    }
  }
}
