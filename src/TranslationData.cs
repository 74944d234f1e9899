/*
 * Serializable containers for an array of key and value text translation pairs.
 */
using System;
using UnityEngine;

[Serializable]
public class TranslationData
{
    public TranslationKeyValue[] translations;
}

[Serializable]
public class TranslationKeyValue
{
    public string key;
    public string value;
}
