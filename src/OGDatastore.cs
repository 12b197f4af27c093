/*
 * Keeps one in-memory model per type, keyed by the type's short name, and loads each lazily from
 * an XML file of that name or builds a default instance when no file exists. The cached object is
 * the one returned, so callers change it in place and those changes reach disk only when
 * SaveAllModelsToDisk runs, which the pause handler triggers. The other methods read raw XML or
 * delete files straight from the directory without using the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class OGDatastore : Singleton<OGDatastore>, IOGDatastore
{
    /// <summary>
    /// Every model file sits flat in this one folder, named after the type.
    /// </summary>
    private static readonly String DsDirectory = Application.persistentDataPath + "/Datastores";
    private static readonly String DsFilepathFormat = OGDatastore.DsDirectory + "/{0}.xml";

    private bool enableLogging = false;
    /// <summary>
    /// Keys are typeof(T).Name, so types sharing a short name in different namespaces share one
    /// entry and one file.
    /// </summary>
    private Dictionary<string, object> datamodels = new Dictionary<string, object>();
    public GameDb gameDb {
        get {
            return this.GetModel<GameDb>() as GameDb;
        }
    }

    public void EnableLogging(bool enableLogging) {
        this.enableLogging = enableLogging;
    }

    /// <summary>
    /// The first call for a type reads the disk; later calls return the same cached instance.
    /// </summary>
    public object GetModel<T>() where T : class, new() {
        string modelName = typeof(T).Name;
        if (this.datamodels.ContainsKey(modelName)) {
            return this.datamodels[modelName];
        } else {
            return LoadModelFromDisk<T>();
        }
    }

    private object LoadModelFromDisk<T>() where T : class, new() {
        string modelName = typeof(T).Name;

        // get filepath
        string filepath = string.Format(OGDatastore.DsFilepathFormat, modelName);

        object model = null;
        if (File.Exists(filepath)) {
            string loadedContent = File.ReadAllText(filepath);

            var serializer = new XmlSerializer(typeof(T));
            var reader = XmlReader.Create(new StringReader(loadedContent));
            // A malformed file makes Deserialize throw, and nothing here catches it, so it reaches
            // the GetModel caller.
            model = serializer.Deserialize(reader);

            if (this.enableLogging) {
                Debug.Log("OGDatastore.LoadDataModelFromDisk() - XML [ " + modelName + " ] read from disk successfully. File Content:\n\n" + loadedContent + "\n\n");
            }
        } else {
            model = new T();

            // In debug builds the new default is serialized and the result discarded, only to log
            // early if T cannot be turned into XML.
            if (Debug.isDebugBuild) {
                try {
                    XmlSerializer serializer = new XmlSerializer(model.GetType());
                    StringWriter sw = new StringWriter();
                    serializer.Serialize(sw, model);
                } catch(Exception ex) {
                    Debug.LogError("OGDatastore.LoadModelFromDisk() :: Unable to serialize model [ " + modelName + " ], error=" + ex.Message);
                }
            }
            if (this.enableLogging) {
                Debug.Log("OGDatastore.LoadModelFromDisk() - XML [ " + modelName + " ] not exist in disk. Returning a default model.");
            }
        }

        // save to dictionary
        if (model != null) {
            string key = typeof(T).Name;
            // GetModel calls this only when the key is absent, so the Add branch is the usual one.
            if (this.datamodels.ContainsKey(key)) {
                this.datamodels[key] = model;
            } else {
                this.datamodels.Add (typeof(T).Name, model);
            }
        }
        return model;
    }

    private void SaveModelToDisk(object datamodel) {
        if (datamodel == null) {
            if (this.enableLogging) {
                Debug.Log("OGDatastore.SaveDataModelToDisk() - datamodel is null");
            }
            return;
        }

        string modelName = datamodel.GetType().Name;

        // check if directory exists
        if (!Directory.Exists (OGDatastore.DsDirectory)) {
            Directory.CreateDirectory (OGDatastore.DsDirectory);
        }

        // filepath to save
        string filepath = string.Format(OGDatastore.DsFilepathFormat, modelName);

        // Errors are logged, not thrown, so one failing model does not stop the rest of a save-all
        // loop.
        try {
            XmlSerializer serializer = new XmlSerializer(datamodel.GetType());
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, datamodel);
            File.WriteAllText(filepath, sw.ToString());

            if (this.enableLogging) {
                Debug.LogFormat("OGDatastore.SaveDataModelToDisk() - XML [ {0} ] written to disk successfully.\nFile Path = {1}\n\n{2}\n\n", modelName, filepath, sw.ToString());
            }
        } catch(Exception ex) {
            Debug.LogError("OGDatastore.SaveModelToDisk() :: Unable to serialize model [ " + modelName + " ], error=" + ex.Message);
        }
    }

    public void SaveAllModelsToDisk(bool useCoroutine = true) {
        if (useCoroutine) {
            // The coroutine runs its whole loop before its single yield, so the saves happen
            // during this call in both branches.
            StartCoroutine(SaveAllModelsToDiskCoroutine());
        } else {
            foreach(string key in this.datamodels.Keys) {
                SaveModelToDisk(this.datamodels[key]);
            }
        }
    }

    private IEnumerator SaveAllModelsToDiskCoroutine() {
        foreach(string key in this.datamodels.Keys) {
            SaveModelToDisk(this.datamodels[key]);
        }
        yield return null;
    }

    public string ReadModelFromDiskAsXmlString<T>()
        where T : class {

        string modelName = typeof(T).Name;
        string filepath = string.Format(OGDatastore.DsFilepathFormat, modelName);
        if (File.Exists(filepath)) {
            return File.ReadAllText(filepath);
        } else {
            return null;
        }
    }

    public string ReadAllModelsFromDiskAsXmlString() {
        // check if directory exists
        if (!Directory.Exists(OGDatastore.DsDirectory)) {
            return null;
        }

        // Files are joined with blank lines between them. The result is null when the folder is
        // missing or empty.
        string[] filePaths = Directory.GetFiles(OGDatastore.DsDirectory);
        string output = null;
        if (filePaths != null) {
            foreach (string filePath in filePaths) {
                if (output == null) {
                    output = File.ReadAllText(filePath);
                } else {
                    output = output + "\n\n\n" + File.ReadAllText(filePath);
                }
            }
        }

        return output;
    }

    public void DeleteAllModelsFromDisk() {
        // check if directory exists
        if (Directory.Exists(OGDatastore.DsDirectory)) {
            Directory.Delete(OGDatastore.DsDirectory, true);
        }
        // Clearing the cache as well makes the next GetModel return fresh defaults instead of
        // rewriting old data on the next save.
        this.datamodels.Clear();
    }

    public void DeleteModelFromDisk<T>()
    where T : class {

        // check if directory exists
        if (Directory.Exists(OGDatastore.DsDirectory)) {

            // get filepath
            string filepath = String.Format(OGDatastore.DsFilepathFormat, typeof(T).Name);
            if (File.Exists(filepath)) {
                // The cached model is left alone, so the next save writes the file back.
                File.Delete(filepath);
            }
        }
    }

    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            // Saves run directly when the app is paused.
            SaveAllModelsToDisk(useCoroutine: false);
        } else {
            // nop
        }
    }

}
