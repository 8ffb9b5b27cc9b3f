/*
 * Classifies one image with an ONNX model file through ML.NET and prints the best-scoring label.
 * Main reads the label file and wraps an image path in a data view. It then chains steps that load
 * the image, crop and resize it to 224x224, extract float pixels and run the model. The fitted
 * chain feeds a prediction engine, and the largest score's position picks a line from the label
 * file.
 */
using Microsoft.ML;
using Microsoft.ML.Data;
using System;
using System.IO;
using System.Linq;

namespace КлассификацияИзображенийПродуктов
{
    class Program
    {
        private static readonly string путьКМодели = "Models/resnet50.onnx";
        /// <summary>
        /// Line i of this file names score i of the model output, so a file with fewer lines than
        /// outputs makes labels[индекс] throw.
        /// </summary>
        private static readonly string путьКМеткам = "Models/labels.txt";

        /// <summary>
        /// Must equal the ONNX model's input node name. The load, resize and pixel-extraction steps also
        /// write into this same column, so the name links all four pipeline stages.
        /// </summary>
        private static readonly string[] inputColumnNames = { "input_1" };
        /// <summary>
        /// Must equal the model's output node name and the ColumnName on ПредсказанныеМетки.
        /// </summary>
        private static readonly string[] outputColumnNames = { "softmaxout_1" };

        public class ПредсказаниеИзображения
        {
            /// <summary>
            /// Must match outputColumnNames so the engine can map the model's score vector into
            /// this field.
            /// </summary>
            [ColumnName("softmaxout_1")]
            public float[] ПредсказанныеМетки;
        }

        // Класс для данных изображения
        public class ДанныеИзображения
        {
            /// <summary>
            /// LoadImages gets a null folder, so this path is read as given, relative to the
            /// working directory.
            /// </summary>
            public string ПутьКИзображению { get; set; }
        }

        static void Main(string[] args)
        {
            try
            {
                // Инициализация MLContext
                var mlContext = new MLContext();
                Console.WriteLine("MLContext инициализирован.");

                // Загрузка меток
                var labels = File.ReadAllLines(путьКМеткам);
                Console.WriteLine("Метки загружены.");

                // Загрузка данных изображения
                var данныеИзображения = new ДанныеИзображения[]
        {
            new ДанныеИзображения { ПутьКИзображению = "Images/Bread.png" } // Убедитесь, что изображение существует в папке Images
        };
                var данные = mlContext.Data.LoadFromEnumerable(данныеИзображения);
                // The chain below crops around the center before scaling to 224x224. It extracts
                // separate R, G and B planes (interleave false) with raw 0–255 values (offset 0,
                // scale 1), giving 3×224×224 = 150528 floats for input_1.
                Console.WriteLine("Данные изображения загружены.");

                // Определение пайплайна
                var пайплайн = mlContext.Transforms
                    .LoadImages("input_1", null, "ПутьКИзображению")
                    .Append(mlContext.Transforms.ResizeImages("input_1", 224, 224, "input_1", Microsoft.ML.Transforms.Image.ImageResizingEstimator.ResizingKind.IsoCrop, Microsoft.ML.Transforms.Image.ImageResizingEstimator.Anchor.Center))
                    .Append(mlContext.Transforms.ExtractPixels("input_1", colorsToExtract: Microsoft.ML.Transforms.Image.ImagePixelExtractingEstimator.ColorBits.Rgb, interleavePixelColors: false, offsetImage: 0f, scaleImage: 1f, orderOfExtraction: Microsoft.ML.Transforms.Image.ImagePixelExtractingEstimator.ColorsOrder.ARGB, outputAsFloatArray: true))
                    .Append(mlContext.Transforms.ApplyOnnxModel(outputColumnNames: outputColumnNames,
                                                                inputColumnNames: inputColumnNames,
                                                                modelFile: путьКМодели,
                                                                gpuDeviceId: null,
                                                                fallbackToCpu: false));

                // Fit learns no weights, since every stage is fixed; it binds the chain to the
                // input schema and loads the model file.
                Console.WriteLine("Пайплайн создан.");

                // Создание модели
                var модель = пайплайн.Fit(данные);
                Console.WriteLine("Модель обучена.");

                // Создание движка предсказаний
                var predictionEngine = mlContext.Model.CreatePredictionEngine<ДанныеИзображения, ПредсказаниеИзображения>(модель);
                Console.WriteLine("Движок предсказаний создан.");
                // Выполнение предсказания
                var предсказание = predictionEngine.Predict(new ДанныеИзображения { ПутьКИзображению = "Images/Bread.png" });
                Console.WriteLine("Выполнено предсказание.");

                // Индекс с максимальным значением в предсказании
                var индекс = Array.IndexOf(предсказание.ПредсказанныеМетки, предсказание.ПредсказанныеМетки.Max());

                // Метка, соответствующая индексу
                var метка = labels[индекс];

                // Вывод результата
                Console.WriteLine("Предсказанная метка: " + метка);
            }
            catch (Exception ex)
            {
                // Errors are only printed, so Main still returns normally.
                Console.WriteLine("Ошибка: " + ex.Message);
                Console.WriteLine("Стек вызовов: " + ex.StackTrace);
            }
        }
    }
}
