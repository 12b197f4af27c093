using System;
using System.Xml;
using System.Xml.Serialization;

public interface IOGDatastore {

    void EnableLogging(bool enableLogging);
    GameDb gameDb { get; }

    /// <summary>
    /// Get the model object of type T from local variable, read from file if not already set
    /// If fail (file not exist or xml read error), will write default model to file
    /// This will not create new model (null if data not in local variable or file
    /// </summary>
    /// <typeparam name="T">type</typeparam>
    /// <returns>the model object of type T, capable of returning null</returns>
    object GetModel<T> () where T : class, new();

    /// <summary>
    /// Save all models to disk
    /// </summary>
    /// <param name="useCoroutine">If use coroutine</param>
    void SaveAllModelsToDisk (bool useCoroutine = true);

    /// <summary>
    /// Read single model from disk
    /// </summary>
    string ReadModelFromDiskAsXmlString<T> () where T : class;

    /// <summary>
    /// Read all data from disk as Xml Root String
    /// </summary>
    string ReadAllModelsFromDiskAsXmlString ();

    /// <summary>
    /// Delete All Models From Disk
    /// </summary>
    void DeleteAllModelsFromDisk ();

    /// <summary>
    /// Delete Single model from Disk
    /// </summary>
    void DeleteModelFromDisk<T> () where T : class;

}
