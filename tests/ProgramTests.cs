using System;
using System.IO;
using System.Reflection;
using Xunit;

// One class, so xunit runs these one at a time: each changes the working directory and Console.
public class ProgramTests
{
    // Runs Program's Main in the given working directory, as the program is started, and returns what it printed.
    private static string Run(string workingDirectory)
    {
        var directory = Directory.GetCurrentDirectory();
        var console = Console.Out;
        var output = new StringWriter();
        Directory.SetCurrentDirectory(workingDirectory);
        Console.SetOut(output);
        try
        {
            Assembly.Load("ProductImageClassification").EntryPoint.Invoke(null, new object[] { Array.Empty<string>() });
        }
        finally
        {
            Console.SetOut(console);
            Directory.SetCurrentDirectory(directory);
        }
        return output.ToString().TrimEnd();
    }

    private static string RepositoryRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory.FullName, "Models", "labels.txt")))
            directory = directory.Parent;
        return directory.FullName;
    }

    [Fact]
    public void ClassifiesTheBreadPhoto()
    {
        Assert.EndsWith("\nПредсказанная метка: Хлеб", Run(RepositoryRoot()));
    }

    [Fact]
    public void ReportsAFailureAndReturnsWhenModelsAreMissing()
    {
        Assert.Contains("\nОшибка: ", Run(Directory.CreateTempSubdirectory().FullName));
    }
}
