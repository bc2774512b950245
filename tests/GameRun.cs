using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game through the host as a player would: each start loads a fresh copy of the
/// game, the stand-ins and the host, so no state is shared but the saved files of its folder.</summary>
public sealed class GameRun
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    Assembly m_host, m_game, m_standIns;
    // Held so that the context is not collected, which would unload it while the game still loads
    // assemblies (the image packages) into it.
    AssemblyLoadContext m_context;
    List<string> m_record;

    sealed class Context : AssemblyLoadContext
    {
        public Context() : base(true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(path) && name.Name != "xunit.core" ? LoadFromAssemblyPath(path) : null;
        }
    }

    /// <summary>A new start of the host on this run's saved data, then the given commands.</summary>
    public GameRun Start(params string[] commands)
    {
        if (m_host != null) Quit();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", Path.Combine(Folder, "persistent"));
        Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH", Path.Combine(Folder, "StreamingAssets"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Folder, "Data"));
        Environment.SetEnvironmentVariable("GAME_RANDOM_SEED", "7");
        var context = new Context();
        m_context = context;
        m_host = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        m_game = context.LoadFromAssemblyName(new AssemblyName("Game"));
        m_standIns = context.LoadFromAssemblyName(new AssemblyName("StandIns"));
        Type standIn = Engine("UnityEngine.StandIn");
        standIn.GetField("Output").SetValue(null, null);
        m_record = (List<string>)standIn.GetField("Record").GetValue(null);
        Static("Program", "Boot");
        return Do(commands);
    }

    public static GameRun New(params string[] commands) { return new GameRun().Start(commands); }

    /// <summary>Saved PlayerPrefs for the next start.</summary>
    public GameRun Saved(params (string key, object value)[] values)
    {
        Directory.CreateDirectory(Path.Combine(Folder, "persistent"));
        File.WriteAllLines(Path.Combine(Folder, "persistent", "playerprefs.txt"), values.Select(v => v.key + "\t" + v.value));
        return this;
    }

    public GameRun Do(params string[] commands)
    {
        foreach (string c in commands) Static("Program", "Execute", c);
        return this;
    }

    public void Quit()
    {
        Do("quit");
        Static("UnityEngine.StandIn", "Quit");
    }

    public List<string> Record { get { return m_record; } }

    /// <summary>The lines printed after the last command that starts with <paramref name="command"/>,
    /// up to the next command.</summary>
    public List<string> After(string command)
    {
        int i = m_record.FindLastIndex(l => l.StartsWith("> " + command));
        return m_record.Skip(i + 1).TakeWhile(l => !l.StartsWith("> ")).ToList();
    }

    /// <summary>A type of the game, the stand-ins or the host, from this start's copy.</summary>
    public Type Engine(string name)
    {
        return new[] { m_host, m_game, m_standIns }.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
    }

    /// <summary>Calls a static method of the game, the stand-ins or the host, as a test's own call.</summary>
    public object Static(string type, string method, params object[] args)
    {
        return Engine(type).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(null, args);
    }

    public string Pref(string key)
    {
        var all = (IEnumerable<KeyValuePair<string, string>>)Static("UnityEngine.PlayerPrefs", "All");
        return all.Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault();
    }

    /// <summary>The live object of that name, as GameObject.Find gives it.</summary>
    public object Find(string name)
    {
        return Static("UnityEngine.GameObject", "Find", name);
    }

    /// <summary>The component of the given type on the live object of that name.</summary>
    public object Component(string objectName, string typeName)
    {
        object go = Find(objectName);
        MethodInfo get = Engine("UnityEngine.GameObject").GetMethod("GetComponent", new Type[0]).MakeGenericMethod(Engine(typeName));
        return get.Invoke(go, null);
    }

    public static object Get(object target, string member)
    {
        Type t = target.GetType();
        PropertyInfo p = t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (p != null) return p.GetValue(target);
        for (; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
        }
        throw new MissingMemberException(target.GetType().Name, member);
    }
}

public static class GameRunExtensions
{
    /// <summary>Records each named Messenger event that the game dispatches from now on.</summary>
    public static System.Collections.Generic.List<string> Listen(this GameRun run, params string[] events)
    {
        var heard = new System.Collections.Generic.List<string>();
        foreach (string e in events)
        {
            string name = e;
            run.Static("Messenger", "AddListener", name, (System.Action)(() => heard.Add(name)));
        }
        return heard;
    }

    public static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method).Invoke(target, args);
    }
}
