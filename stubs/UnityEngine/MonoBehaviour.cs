// A plain stand-in for Unity, written from what the game's scripts call: scripts, coroutines and the frame loop that drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => Coroutine.Start(this, (IEnumerator)Host.Find(this, methodName).Invoke(this, null), methodName);

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in Coroutine.running)
                if (coroutine.owner == this && coroutine.name == methodName)
                    coroutine.done = true;
        }

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal string name;
        internal bool done;
        IEnumerator routine;
        int frame;
        double resumeAt;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine, name = name };
            running.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        void Advance()
        {
            if (!routine.MoveNext())
                done = true;
            else if (routine.Current is WaitForSeconds wait)
                resumeAt = Time.time + wait.seconds;
            frame = Time.frameCount;
        }

        // Resumes, once a frame, each coroutine whose yield is over: null after a frame, WaitForSeconds after its time, a Coroutine once it is done.
        internal static void StepAll()
        {
            foreach (Coroutine coroutine in running.ToArray())
                if (!coroutine.done && coroutine.frame != Time.frameCount && (coroutine.routine.Current is WaitForSeconds
                    ? Time.time >= coroutine.resumeAt : !(coroutine.routine.Current is Coroutine inner) || inner.done))
                    coroutine.Advance();
            running.RemoveAll(coroutine => coroutine.done);
        }
    }

    // The host's side of the stand-in: what Unity's player loop does for a scene, one frame at a time.
    public static class Host
    {
        internal static readonly List<(MonoBehaviour owner, string name, double at)> invokes = new List<(MonoBehaviour, string, double)>();

        // Runs one frame of the given length: Awake once, Update, coroutines and due Invokes, OnGUI; then the frame's input is over.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds;
            Time.time += seconds;
            Time.frameCount++;
            // Awake waits here until the behaviour is enabled, and Start is never called. Unity
            // calls Awake even for a disabled script on an active object, and calls Start before
            // its first Update.
            foreach (MonoBehaviour behaviour in Behaviours())
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            foreach (MonoBehaviour behaviour in Behaviours())
                Call(behaviour, "Update");
            Coroutine.StepAll();
            foreach (var invoke in invokes.ToArray())
                if (invoke.at <= Time.time && invokes.Remove(invoke) && !Call(invoke.owner, invoke.name))
                    Debug.LogError("Trying to Invoke method: " + invoke.owner.GetType().Name + "." + invoke.name + " couldn't be called.");
            // OnGUI runs once a frame here, while Unity calls it once for each GUI event, which
            // can be several times a frame.
            GUI.Begin();
            foreach (MonoBehaviour behaviour in Behaviours())
                Call(behaviour, "OnGUI");
            Input.Clear();
        }

        // Empties the scene, the saved PlayerPrefs and the screen, as a new player start has them.
        public static void Clear()
        {
            GameObject.scene.Clear();
            Coroutine.running.Clear();
            invokes.Clear();
            PlayerPrefs.ints.Clear();
            Input.Clear();
            GUI.Begin();
            SceneManagement.SceneManager.loadedScene = null;
            Screen.width = 1920;
            Screen.height = 1080;
        }

        static MonoBehaviour[] Behaviours() => GameObject.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToArray();

        internal static MethodInfo Find(object target, string name, params object[] args) =>
            Array.Find(target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), method => method.Name == name && Fits(method.GetParameters(), args));

        static bool Fits(ParameterInfo[] parameters, object[] args) => parameters.Length == args.Length && (args.Length == 0 || args[0] == null
            || parameters[0].ParameterType.IsInstanceOfType(args[0]) || parameters[0].ParameterType.IsPrimitive && args[0].GetType().IsPrimitive);

        internal static bool Call(object target, string name, params object[] args)
        {
            if (target is Object obj && !obj)
                return false;
            MethodInfo method = Find(target, name, args);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            return method != null;
        }
    }
}
