// The start: plays the excavator's level 3 and the crane hook's level 2 on the engine stand-in, and
// prints what the scripts do, read from the objects' state after the frames run.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Console.WriteLine("Excavator, level 3");
        var excavator = Play.Excavator(3);
        // One frame of 0.02 s, so each script's Start has run before the bar and its label are
        // read.
        Engine.Run(0.02f);
        Console.WriteLine($"progress bar shown: {excavator.progressBar.activeSelf}, label {excavator.progressCount.text}");
        var pile = Play.Thing("Sand", "PickAble");
        var box = Play.Thing("Box");
        // Two scoops on level 3: each drop over the box moves the bar half way, so the win screen
        // is expected after the second.
        for (var scoop = 1; scoop <= 2; scoop++)
        {
            Play.DigAndTip(excavator, pile, box);
            Console.WriteLine($"scoop {scoop}: Box {box.GetComponent<MeshRenderer>().material.name}, pile scale {pile.transform.localScale}, sand falling: {excavator.sandParticles.activeSelf}");
            // Two seconds for what the drop started to finish before the label and fill are read.
            Engine.Run(2);
            Console.WriteLine($"drop {scoop}: label {excavator.progressCount.text}, fill {excavator.fillImage.fillAmount}, bucket full: {excavator.picked}");
        }
        Console.WriteLine($"win screen shown: {Play.Won}");

        Console.WriteLine();
        Console.WriteLine("Crane hook, level 2");
        var hook = Play.Crane(2);
        var load = Play.Thing("PickObjects", "PickAble", 3);
        // Thing spaced these children 0, 1 and 2 along x; they are kept here before the hook acts
        // so they can still be printed afterwards.
        var rods = Enumerable.Range(0, 3).Select(i => load.transform.GetChild(i).gameObject).ToArray();
        var climber = Play.Thing("Climber", children: 3);
        // Moving the climber carries its children's x offsets with it, so they sit at x 10, 11 and
        // 12.
        climber.transform.position = new Vector3(10, 5, 0);
        Play.Touch(hook, "OnCollisionEnter", load);
        Console.WriteLine($"load on the hook: {load.transform.parent == hook.transform}, rods to place: {hook.placingRods.Count}");
        Play.Touch(hook, "OnTriggerEnter", climber);
        Engine.Run(2);
        foreach (var rod in rods)
        {
            Console.WriteLine($"{rod.name} at {rod.transform.position}");
        }
        Console.WriteLine($"hook can pick again: {!hook.isPick}, win screen shown: {Play.Won}");
    }
}
