using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Belsavel.Core.Tests
{
  // The tests share the console, S8Debug.loggingEnabled and the stand-in's live GameObjects, so they
  // stay in this one class, whose tests xunit runs one at a time.
  public class S8DebugTests
  {
    const string kDialog = "TextArea (200, 210, 400, 180) MiddleCenter: ";
    /// <summary>
    /// Each test gets a fresh writer, because xunit builds a new instance for every test.
    /// </summary>
    readonly StringWriter _output = new StringWriter();

    /// <summary>
    /// Node has a private field, a decimal, a list, a map and a self-typed link, so one object
    /// exercises each kind of expansion.
    /// </summary>
    class Node
    {
      public string name = "n";
#pragma warning disable 414
      int count = 2;
#pragma warning restore 414
      public decimal price = 1.5m;
      public List<object> list;
      public Dictionary<string, object> map;
      public Node next;
    }

    public S8DebugTests()
    {
      Console.SetOut(_output);
      S8Debug.loggingEnabled = true;
      // A tap closes any dialog that an earlier test left open.
      Host.RunGUI(0, 0);
      // Drops whatever that closing pass printed, so each test starts from empty output.
      TakeOutput();
    }

    /// <summary>
    /// Returns everything printed since the last call and empties the buffer.
    /// </summary>
    string TakeOutput()
    {
      string text = _output.ToString();
      _output.GetStringBuilder().Clear();
      return text;
    }

    [Fact]
    public void Log_WritesTheDescribedArgumentsThroughDebugLog()
    {
      S8Debug.Log("{0} has {1}", "Ada", new List<int> { 3 });
      // The expected "\n" endings assume Console.WriteLine ends lines with a line feed.
      Assert.Equal("Ada has [\n3,\n]\n", TakeOutput());
    }

    [Fact]
    public void LogWarning_WritesThroughDebugLogWarning()
    {
      S8Debug.LogWarning("low {0}", 5);
      Assert.Equal("Warning: low 5\n", TakeOutput());
    }

    [Fact]
    public void LogError_WritesThroughDebugLogError()
    {
      S8Debug.LogError("lost {0}", "slot1");
      Assert.Equal("Error: lost slot1\n", TakeOutput());
    }

    [Fact]
    public void LogFeature_WritesTheMessageBehindTheBoldNameInColour()
    {
      S8Debug.LogFeature("Net", "up {0}", 3);
      Assert.Matches("^<color=#[0-9A-F]{6}><b>Net: </b>up 3</color>\n$", TakeOutput());
    }

    [Fact]
    public void Assert_OnAFailingConditionLogsAWarningAndShowsTheDialogUntilTapped()
    {
      S8Debug.Assert(true, "fine");
      Host.RunGUI();
      Assert.Equal("", TakeOutput());

      // The warning expands the list as fully as the dialog does.
      S8Debug.Assert(false, "hp {0}", new List<int> { -1 });
      Host.RunGUI();
      Host.RunGUI(400, 300);
      Host.RunGUI();
      // The tapped pass still prints the dialog, so the dialog shows twice before the last pass
      // prints nothing.
      Assert.Equal("Warning: hp [\n-1,\n]\n" + kDialog + "hp [\n-1,\n]\n" + kDialog + "hp [\n-1,\n]\n", TakeOutput());
    }

    [Fact]
    public void AssertFeature_ShowsTheDialogWithNoLogUntilATapAnywhere()
    {
      S8Debug.AssertFeature("UI", false, "stuck {0}", 1);
      Host.RunGUI();
      Host.RunGUI();
      Host.RunGUI(799, 599);
      Host.RunGUI();
      Assert.Equal(kDialog + "stuck 1\n" + kDialog + "stuck 1\n" + kDialog + "stuck 1\n", TakeOutput());
    }

    [Fact]
    public void LoggingDisabled_SilencesEveryCallUntilEnabledAgain()
    {
      S8Debug.loggingEnabled = false;
      S8Debug.Log("a");
      S8Debug.LogWarning("b");
      S8Debug.LogError("c");
      S8Debug.LogFeature("F", "d");
      S8Debug.Assert(false, "e");
      S8Debug.AssertFeature("F", false, "f");
      Host.RunGUI();
      Assert.Equal("", TakeOutput());

      S8Debug.loggingEnabled = true;
      S8Debug.Log("a");
      Assert.Equal("a\n", TakeOutput());
    }

    [Fact]
    public void Description_ExpandsObjectsWithPrivateFieldsListsAndDictionaries()
    {
      var node = new Node
      {
        list = new List<object> { 1, "a", null },
        map = new Dictionary<string, object> { { "k", 2.5m } }
      };
      S8Debug.Log("{0}", node);
      // Fields are expected in declaration order, with null shown as <null> and list and map
      // entries each followed by a comma.
      Assert.Equal("Belsavel.Core.Tests.S8DebugTests+Node {\nname = n,\ncount = 2,\nprice = 1.5,\nlist = [\n1,\na,\n<null>,\n],\n"
        + "map = {\nk = 2.5,\n},\nnext = <null>,\n}\n", TakeOutput());
    }

    [Fact]
    public void Description_PrintsAnObjectMetAgainInOneMessageAsToString()
    {
      var node = new Node();
      node.next = node;
      var shared = new List<object> { 1 };
      S8Debug.Log("{0} {1} {2}", shared, shared, node);
      // A list met a second time prints its ToString, and a self-link prints only its type name.
      Assert.Equal("[\n1,\n] System.Collections.Generic.List`1[System.Object] Belsavel.Core.Tests.S8DebugTests+Node {\n"
        + "name = n,\ncount = 2,\nprice = 1.5,\nlist = <null>,\nmap = <null>,\nnext = Belsavel.Core.Tests.S8DebugTests+Node,\n}\n",
        TakeOutput());

      // A new message starts a new set, so the list is expanded again.
      S8Debug.Log("{0}", shared);
      Assert.Equal("[\n1,\n]\n", TakeOutput());
    }

    [Fact]
    public void FormatLogString_LeavesANullArgsMessageAsWrittenAndThrowsOnAStrayBrace()
    {
      // With null args the text is returned unformatted, but any argument sends it through
      // String.Format, which rejects the braces.
      S8Debug.Log("{not a placeholder}", null);
      Assert.Equal("{not a placeholder}\n", TakeOutput());
      Assert.Throws<FormatException>(() => S8Debug.Log("{not a placeholder}", 1));
    }

    [Fact]
    public void LogFeature_TakesEachChannelFromTheNameHashWithGreenHeldTo9BAndAbove()
    {
      for (int i = 0; i < 32; i++)
      {
        string feature = "Feature" + i;
        int hash = feature.GetHashCode();
        // Example: a green byte of 0x10 is raised to 155, written "9B". The colour is computed at
        // run time because string hashes can differ between processes.
        string color = String.Format("#{0:X2}{1:X2}{2:X2}", (hash >> 16) & 255, Math.Max((hash >> 8) & 255, 155), hash & 255);
        S8Debug.LogFeature(feature, "m");
        Assert.Equal("<color=" + color + "><b>" + feature + ": </b>m</color>\n", TakeOutput());
      }
    }
  }
}
