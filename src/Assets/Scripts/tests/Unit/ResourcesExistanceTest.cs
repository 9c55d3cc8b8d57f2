/*
 * Checks that resource paths named in code and in the game XML exist as files under the Resources
 * folder of Unity's data path. Run first lists and lowercases every file there, and each later
 * check reads that list. It then checks each public static string field of ResourcesCollection
 * except five skipped paths, then the localized text path of each Locale but None. If a game node
 * was given, it finally checks sound src and level front attributes reached through nested
 * XmlParser callbacks. Missing paths are logged as errors, not thrown.
 */
using Bravelio.Collections;
using Bravelio.Enums;
using Bravelio.Tests;
using Bravelio.Utils;
using System;
using System.IO;
using System.Reflection;
using System.Xml;

public class ResourceExistanceTest : ITest
{
    private XmlNode gameNode;

    string[] allProjectFiles;


    /// <summary>
    /// A null node is logged and gameNode stays null, so Run skips the XML checks but still runs
    /// the others.
    /// </summary>
    public ResourceExistanceTest(XmlNode inGameNode)
    {
        if (inGameNode == null)
            trace("Game node can't be null.");
        else
            this.gameNode = inGameNode;
    }


    public void Run()
    {
        // Lowercased below so that checkResourceExistance, which also lowercases, matches without
        // regard to case.
        allProjectFiles = Directory.GetFiles(Path.Combine(UnityEngine.Application.dataPath, "Resources"), "*", SearchOption.AllDirectories);

        for (int i = 0; i < allProjectFiles.Length; i++)
            allProjectFiles[i] = allProjectFiles[i].ToLowerInvariant();

        var resourcesCollectionType = typeof(ResourcesCollection);

        // Const fields are static literal fields, so they are returned here too and GetValue(null)
        // reads them.
        var fields = resourcesCollectionType.GetFields(BindingFlags.Static | BindingFlags.Public);
        foreach (var field in fields)
        {
            if (field.FieldType == typeof(String))
            {
                string src = field.GetValue(null).ToString();
                // These five paths are skipped and never checked.
                if (src != "images/buttons/mainscene/pause" && src != "images/mainscene/timer" &&
                        src != "images/buttons/mainscene/sound_on" && src != "images/buttons/mainscene/sound_off" &&
                        src != "images/mainscene/footer")
                    checkResourceExistance(src);
            }
        }

        var localesArray = Enum.GetValues(typeof(Locale));

        foreach (var locale in localesArray)
            if (((Locale)locale) != Locale.None)
                checkResourceExistance(ResourcesCollection.LocalizedText(((Locale)locale)));

        if (gameNode != null)
            XmlParser.ParseXmlNode(this.gameNode, new string[] { "armies", "sounds" }, new XmlChildMatchDelegate[] { onArmiesParsed, onSoundsParsed });
    }


    private void onArmiesParsed(XmlNode inNode)
    {
        XmlParser.ParseXmlNode(inNode, "army", onArmyParsed);
    }


    private void onArmyParsed(XmlNode inNode)
    {
        XmlParser.ParseXmlNode(inNode, "levels", onLevelsParsed);
    }

    private void onSoundsParsed(XmlNode inNode)
    {
        XmlParser.ParseXmlNode(inNode, "snd", onSoundParsed);
    }

    private void onSoundParsed(XmlNode inNode)
    {
        var src = inNode.Attributes["src"];
        if (src != null)
            checkResourceExistance(src.Value);
    }

    private void onSurfaceParsed(XmlNode inNode)
    {
        var src = inNode.Attributes["src"];
        if (src != null)
            checkResourceExistance(src.Value);
    }

    private void onLevelsParsed(XmlNode inNode)
    {
        XmlParser.ParseXmlNode(inNode, "l", onLevelParsed);
    }


    private void onLevelParsed(XmlNode inNode)
    {
        var src = inNode.Attributes["front"];
        if (src != null)
            checkResourceExistance(src.Value);
    }


    private void checkResourceExistance(string src)
    {
        // On Windows "Images/Main" becomes "images\main", which is found inside
        // "...\resources\images\main.png"; any file path containing it counts, so a longer name
        // such as "images\mainscene" also satisfies it.
        var newSlashPath = src.Replace('/', Path.DirectorySeparatorChar).ToLowerInvariant();

        // Run must have filled allProjectFiles first, or this loop has nothing to read.
        foreach (var path in allProjectFiles)
        {
            if (path.Contains(newSlashPath))
                return;
        }

        trace("Resource with src=\"" + src + "\" doesn't exist");
    }


    protected void trace(string inString)
    {
        UnityEngine.Debug.LogError(inString);
    }
}
