/*
 * Registers a Rhino command that runs a Python script stored encrypted in the assembly's
 * ScriptCode resources. On the first run, RunCommand loads the Base64 text, decrypts it with
 * DecryptString, and compiles it. The PythonScript and its compiled code are kept in fields and
 * reused on later runs. Each run binds the active document and then executes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;

using Rhino;
using Rhino.Commands;
using Rhino.Runtime;


[CommandStyle(Style.ScriptRunner)]
public class Command_NameTools : Command
{
    /// <summary>
    /// Both fields stay null until the first load succeeds; m_compiledCode can only be executed
    /// against this m_script.
    /// </summary>
    PythonScript m_script;
    PythonCompiledCode m_compiledCode;

    public override string EnglishName { get { return "NameTools"; } }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        CompilerPlugin.LoadLibraries();
        
        if (m_compiledCode == null)
        {
            ResourceManager resources = new ResourceManager("ScriptCode", Assembly.GetExecutingAssembly());
            // A missing resource name gives null here, which DecryptString rejects by throwing.
            string scriptText = resources.GetString("NameTools");
            scriptText = DecryptString(scriptText);
            m_script = PythonScript.Create();
            m_compiledCode = m_script.Compile(scriptText);
        }
        // Compile can return null, so failure is reported instead of executing.
        if (m_compiledCode == null)
        {
            RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", EnglishName);
            return Result.Failure;
        }

        m_script.ScriptContextDoc = doc;
        // Makes code guarded by an if __name__ == '__main__' check run.
        m_script.SetVariable("__name__", "__main__");
        m_compiledCode.Execute(m_script);
        return Result.Success;
    }

    private string DecryptString(string text)
    {
        if (text == null)
            throw new ArgumentNullException("text");

        if(text.Length == 0)
            return String.Empty;

        // Text that is not valid Base64 throws here.
        var bytes = Convert.FromBase64String(text);
        var alg = new System.Security.Cryptography.RijndaelManaged();
        alg.KeySize = 128;
        alg.BlockSize = 128;
        var guid = new Guid("48e97f47-5b3a-c2fd-5da3-7332275ddd78");
        // The GUID's 16 bytes serve as both the 128-bit key and the IV.
        alg.Key = guid.ToByteArray();
        alg.IV = guid.ToByteArray();
        alg.Mode = System.Security.Cryptography.CipherMode.CBC;
        alg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        var decrypt = alg.CreateDecryptor();
        // Decrypts all bytes in one call and removes the PKCS7 padding.
        var results = decrypt.TransformFinalBlock(bytes, 0, bytes.Length);
        return System.Text.Encoding.UTF8.GetString(results);
    }
}
