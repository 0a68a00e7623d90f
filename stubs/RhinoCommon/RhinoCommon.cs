// Stand-in for Rhino and its SDK (RhinoCommon): only the members the plug-in and its scripts call.
// Python is handed on to IronPython. Run as a program, it is Rhino's command line: it loads the
// plug-in named by args[0] and runs the commands typed at it.
using System;
using System.Collections.Generic;
using System.Reflection;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; set; }

        public DocObjects.Tables.ObjectTable Objects { get; } = new DocObjects.Tables.ObjectTable();
    }

    public static class RhinoApp
    {
        public static void WriteLine(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }

        public static void Main(string[] args)
        {
            var commands = new Dictionary<string, Commands.Command>();
            foreach (Type type in Assembly.LoadFrom(args[0]).GetExportedTypes())
            {
                if (type.IsSubclassOf(typeof(PlugIns.PlugIn)))
                    Activator.CreateInstance(type);
                else if (type.IsSubclassOf(typeof(Commands.Command)))
                {
                    var command = (Commands.Command)Activator.CreateInstance(type);
                    commands[command.EnglishName] = command;
                }
            }
            RhinoDoc.ActiveDoc = new RhinoDoc();
            // One object for each name after the plug-in's path; every object counts as selected.
            for (int i = 1; i < args.Length; i++)
                RhinoDoc.ActiveDoc.Objects.m_objects.Add(new DocObjects.RhinoObject { Attributes = { Name = args[i] } });
            while (true)
            {
                Console.Write("Command: ");
                string name = Console.ReadLine();
                if (name == null)
                    return;
                if (commands.TryGetValue(name, out var command))
                    command.RunCommand(RhinoDoc.ActiveDoc, Commands.RunMode.Interactive);
                else
                    Console.WriteLine("Unknown command: {0}", name);
            }
        }
    }
}

namespace Rhino.ApplicationSettings
{
    public static class ModelAidSettings
    {
        public static bool SnappyGumballEnabled { get; set; }
    }
}

namespace Rhino.PlugIns
{
    public abstract class PlugIn
    {
    }
}

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Failure }

    public enum RunMode { Interactive }

    public enum Style { ScriptRunner }

    public class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles)
        {
        }
    }

    public abstract class Command
    {
        public abstract string EnglishName { get; }

        protected internal abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    }
}

namespace Rhino.DocObjects
{
    public class ObjectAttributes
    {
        public string Name { get; set; }
    }

    public class RhinoObject
    {
        public ObjectAttributes Attributes { get; } = new ObjectAttributes();

        /// <summary>
        /// This does nothing and always reports success; in Rhino, CommitChanges writes changes
        /// made to the object, such as its attributes, back into the document.
        /// </summary>
        public bool CommitChanges()
        {
            return true;
        }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable
    {
        internal readonly List<RhinoObject> m_objects = new List<RhinoObject>();

        /// <summary>
        /// This returns every object in the table and ignores both flags, unlike Rhino, which gives
        /// only the selected objects and leaves out lights and grips unless asked to include them.
        /// </summary>
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips)
        {
            return m_objects;
        }
    }
}

namespace Rhino.Input
{
    public static class RhinoGet
    {
        public static Commands.Result GetString(string prompt, bool acceptNothing, ref string outputString)
        {
            Console.Write("{0}: ", prompt);
            string text = Console.ReadLine();
            if (string.IsNullOrEmpty(text))
                return Commands.Result.Cancel;
            outputString = text;
            return Commands.Result.Success;
        }
    }
}

namespace Rhino.Runtime
{
    public class PythonScript
    {
        static readonly ScriptEngine s_engine = Python.CreateEngine();
        static readonly ScriptScope s_scriptContext = Python.CreateModule(s_engine, "scriptcontext");

        internal readonly ScriptScope m_scope = s_engine.CreateScope();

        // Lets the scripts import Rhino's namespaces from this assembly.
        static PythonScript()
        {
            s_engine.Runtime.LoadAssembly(typeof(PythonScript).Assembly);
        }

        public static PythonScript Create()
        {
            return new PythonScript();
        }

        public PythonCompiledCode Compile(string script)
        {
            try
            {
                return new PythonCompiledCode(s_engine.CreateScriptSourceFromString(script, SourceCodeKind.Statements).Compile());
            }
            catch (SyntaxErrorException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        public RhinoDoc ScriptContextDoc
        {
            set { s_scriptContext.SetVariable("doc", value); }
        }

        public void SetVariable(string name, object value)
        {
            m_scope.SetVariable(name, value);
        }
    }

    public class PythonCompiledCode
    {
        readonly CompiledCode m_code;

        internal PythonCompiledCode(CompiledCode code)
        {
            m_code = code;
        }

        public void Execute(PythonScript scriptInstance)
        {
            m_code.Execute(scriptInstance.m_scope);
        }
    }
}
