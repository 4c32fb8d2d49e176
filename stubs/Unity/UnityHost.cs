// Not part of Unity: the host's part of the Unity engine stand-in. It holds the scene list, the live
// objects and the coroutines, runs frames, delivers messages such as triggers to behaviours, and
// feeds the GUI and the keyboard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;

namespace UnityEngine
{
    public static class UnityHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string[] scenes = { "" };
        internal static int activeScene;
        static int frame;

        public static float deltaTime = 0.02f;
        public static double time { get; private set; }
        public static readonly List<string> log = new List<string>();

        // Sets the build's scene list and starts afresh in the scene at index 0.
        public static void SetScenes(params string[] names)
        {
            foreach (GameObject gameObject in objects.ToArray())
                Object.Destroy(gameObject);
            coroutines.Clear();
            NetworkClient.allClients.Clear();
            log.Clear();
            scenes = names;
            activeScene = 0;
            time = 0;
        }

        // One frame: Update on live behaviours, coroutines, OnGUI, then time moves on by deltaTime.
        public static void Step()
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours(objects))
                Call(behaviour, "Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (!coroutine.done && coroutine.owner && coroutine.canResume())
                    Advance(coroutine);
            coroutines.RemoveAll(c => c.done || !c.owner);
            foreach (MonoBehaviour behaviour in Behaviours(objects))
                Call(behaviour, "OnGUI");
            GUILayout.EndPass();
            Input.held.Clear();
            time += deltaTime;
            frame++;
        }

        public static void StepUntil(Coroutine routine, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames && !routine.done; i++)
                Step();
        }

        // Calls the message, such as OnTriggerEnter2D, on each behaviour of the object that has it.
        public static void Deliver(GameObject target, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in Behaviours(new[] { target }))
                Call(behaviour, message, argument);
        }

        public static void Type(string text) => GUILayout.typed = text;
        public static void Click(string label) => GUILayout.clicked = label;
        public static IReadOnlyList<string> Labels => GUILayout.lastPass;
        public static int RunningCoroutines => coroutines.Count;
        public static void HoldKeys(params KeyCode[] keys) => Input.held.UnionWith(keys);

        static MonoBehaviour[] Behaviours(IEnumerable<GameObject> gameObjects)
        {
            return gameObjects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
        }

        // An exception thrown by the message is logged and the frame goes on, as in the engine.
        internal static void Call(Component target, string message, params object[] arguments)
        {
            MethodInfo method = target ? target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
            try
            {
                method?.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // A coroutine runs at once up to its first yield.
        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void Advance(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                coroutine.done = true;
                return;
            }

            object yielded = coroutine.routine.Current;
            int yieldedIn = frame;
            double yieldedAt = time;
            coroutine.canResume = yielded switch
            {
                Coroutine awaited => () => awaited.done,
                WaitForSeconds wait => () => time >= yieldedAt + wait.seconds,
                _ => () => frame > yieldedIn
            };
        }

        internal static void Write(string line)
        {
            log.Add(line);
            Console.WriteLine(line);
        }
    }
}
