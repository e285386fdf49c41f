using System;
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Example
{
  // The game's part: a player with fields of each kind, a private one and one that points back at
  // the player itself.
  class Player
  {
    public string name = "Ada";
    public List<int> scores = new List<int> { 10, 20 };
    public Dictionary<string, int> items = new Dictionary<string, int> { { "sword", 1 } };
    public object guild = null;
    public Player self;
#pragma warning disable 414
    int level = 3;
#pragma warning restore 414

    public Player()
    {
      self = this;
    }
  }

  // The engine's part is Host.RunGUI: one GUI pass, with a tap where a point is given.
  static class Program
  {
    static void Main()
    {
      S8Debug.Log("Player: {0}", new Player());
      S8Debug.LogWarning("Health low: {0}", 5);
      S8Debug.LogError("Save {0} missing", "slot1");
      S8Debug.LogFeature("Inventory", "Picked up {0}", "sword");

      Console.WriteLine("-- Assert(false): drawn, closed by a tap, then not drawn");
      S8Debug.Assert(false, "Score went negative: {0}", -1);
      Host.RunGUI();
      Host.RunGUI(10, 10);
      Host.RunGUI();

      Console.WriteLine("-- AssertFeature(false): the same dialog, no warning");
      S8Debug.AssertFeature("Inventory", false, "{0} items over the limit", 99);
      Host.RunGUI();
      Host.RunGUI(790, 590);
      Host.RunGUI();

      Console.WriteLine("-- Assert(true): nothing happens");
      S8Debug.Assert(true, "Never shown");
      Host.RunGUI();

      Console.WriteLine("-- loggingEnabled = false: nothing is logged");
      S8Debug.loggingEnabled = false;
      S8Debug.Log("Never logged");
      Console.WriteLine("-- done");
    }
  }
}
