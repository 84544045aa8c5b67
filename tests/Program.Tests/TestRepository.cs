/*
 * Rebuilds a test repository under the current working directory by copying the solution's
 * Repository tree into it, finding the solution by walking up from the assembly's base directory.
 * Tests run one at a time, so one test's Reset cannot delete the shared folder while another test
 * is using it.
 */
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LODR.Tests
{
    /// <summary>
    /// Lays a fresh copy of the project's Repository/ folder where the tests' settings point
    /// (RepositoryPath "TestRepository/", beside the test assembly).
    /// </summary>
    public static class TestRepository
    {
        public static string Root => Path.Combine(Directory.GetCurrentDirectory(), "TestRepository");

        public static string XmlDataBase => Path.Combine(Root, "XmlDataBase");

        public static void Reset()
        {
            string source = Path.Combine(SolutionFolder(), "Repository");
            if (Directory.Exists(Root))
            {
                // The recursive delete clears files left by earlier tests, so each test starts
                // from the committed copy.
                Directory.Delete(Root, true);
            }
            Directory.CreateDirectory(Root);
            // Directories are created first because File.Copy needs each target folder to exist.
            foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                // Replacing the source prefix with Root keeps each relative path, so
                // Repository/XmlDataBase becomes TestRepository/XmlDataBase.
                Directory.CreateDirectory(dir.Replace(source, Root));
            }
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(source, Root));
            }
        }

        public static string SolutionFolder()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Steps up one parent folder at a time until it reaches the folder that holds
            // Program.sln.
            while (!File.Exists(Path.Combine(dir.FullName, "Program.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
