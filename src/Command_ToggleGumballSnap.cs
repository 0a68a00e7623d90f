/*
 * Registers a Rhino command that decrypts and runs an embedded Python script, caching the compiled
 * result. RunCommand loads the resource named after the command once and passes it through
 * DecryptString. It keeps the compiled code for later calls, then sets the document and __name__
 * before each execution.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;

using Rhino;
using Rhino.Commands;
using Rhino.Runtime;


[CommandStyle(Style.ScriptRunner)]
public class Command_ToggleGumballSnap : Command
{
    PythonScript m_script;
    PythonCompiledCode m_compiledCode;

    public override string EnglishName { get { return "ToggleGumballSnap"; } }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        CompilerPlugin.LoadLibraries();
        
        // Loading and compiling happen only while no compiled code is cached; a null compile
        // result means the next run tries again.
        if (m_compiledCode == null)
        {
            ResourceManager resources = new ResourceManager("ScriptCode", Assembly.GetExecutingAssembly());
            string scriptText = resources.GetString("ToggleGumballSnap");
            // Throws if the resource is missing, because DecryptString receives null.
            scriptText = DecryptString(scriptText);
            m_script = PythonScript.Create();
            m_compiledCode = m_script.Compile(scriptText);
        }
        if (m_compiledCode == null)
        {
            RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", EnglishName);
            return Result.Failure;
        }

        // The document must be set on every run, since the cached script may outlive the document
        // it last used.
        m_script.ScriptContextDoc = doc;
        m_script.SetVariable("__name__", "__main__");
        m_compiledCode.Execute(m_script);
        return Result.Success;
    }

    private string DecryptString(string text)
    {
        if (text == null)
            throw new ArgumentNullException("text");

        // An empty resource string skips decryption and compiles as an empty script.
        if(text.Length == 0)
            return String.Empty;

        var bytes = Convert.FromBase64String(text);
        var alg = new System.Security.Cryptography.RijndaelManaged();
        alg.KeySize = 128;
        alg.BlockSize = 128;
        // This file uses its own GUID, so its ciphertext only decrypts with this method.
        var guid = new Guid("37200082-90eb-2b96-4e59-217d1c3976ad");
        alg.Key = guid.ToByteArray();
        alg.IV = guid.ToByteArray();
        alg.Mode = System.Security.Cryptography.CipherMode.CBC;
        alg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        var decrypt = alg.CreateDecryptor();
        var results = decrypt.TransformFinalBlock(bytes, 0, bytes.Length);
        // Decrypted bytes are read as UTF-8 source text.
        return System.Text.Encoding.UTF8.GetString(results);
    }
}
