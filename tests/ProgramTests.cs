using System;
using System.IO;
using System.Reflection;
using SkiaSharp;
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

    [Fact]
    public void LabelComesFromThePicturesPixels()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(directory, "Models"));
        Directory.CreateDirectory(Path.Combine(directory, "Images"));
        foreach (var file in Directory.GetFiles(Path.Combine(RepositoryRoot(), "Models")))
            File.Copy(file, Path.Combine(directory, "Models", Path.GetFileName(file)));
        using (var bitmap = new SKBitmap(64, 48))
        using (var picture = File.Create(Path.Combine(directory, "Images", "Bread.png")))
        {
            bitmap.Erase(new SKColor(60, 140, 50));
            bitmap.Encode(picture, SKEncodedImageFormat.Png, 100);
        }
        Assert.EndsWith("\nПредсказанная метка: Огурец", Run(directory));
    }
}
