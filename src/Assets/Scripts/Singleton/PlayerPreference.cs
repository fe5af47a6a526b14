/*
 * These classes keep player settings in PlayerPrefs under a string key, and every read goes back
 * to PlayerPrefs rather than to a cached copy. Each subclass only supplies how its type is read
 * and written. The read always passes defaultValue, so a key never written returns the default.
 * Writes go through the base setters, which store the value first and then raise onchange.
 */
using System;
using UnityEngine;

// Une préférence du joueur gardée dans PlayerPrefs sous sa clé ; tant qu'elle n'est pas écrite elle vaut defaultValue.
// onchange est levé à chaque écriture.
public abstract class PlayerPreferenceValue<T>
{
    public string key;
    public T defaultValue;
    public Action<T> onchange;

    protected PlayerPreferenceValue(string key, T defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    protected abstract T load(string k);
    protected abstract void save(string k, T value);

    public T val
    {
        get { return load(key); }
        set
        {
            // The value is saved before onchange runs, so a handler that reads val gets the new
            // value. onchange also fires when the new value equals the old one.
            save(key, value);
            if (onchange != null)
                onchange(value);
        }
    }

    public void addOnChange(Action action)
    {
        // The wrapper lambda is not kept anywhere, so a handler added this way cannot be removed
        // later.
        onchange += v => action();
    }
}

// Un tableau de préférences : l'élément i est gardé sous la clé key+i, donc sans taille.
public abstract class PlayerPreferenceArray<T>
{
    public string key;
    public T defaultValue;
    public Action<int, T> onchange;

    protected PlayerPreferenceArray(string key, T defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    protected abstract T load(string k);
    protected abstract void save(string k, T value);

    public T this[int index]
    {
        // Element keys are the key with the index appended: key "stars" and index 3 read "stars3".
        // Nothing records how many elements were written.
        get { return load(key + index); }
        set
        {
            save(key + index, value);
            if (onchange != null)
                onchange(index, value);
        }
    }

    public void addOnChange(Action action)
    {
        onchange += (i, v) => action();
    }
}

public class PlayerPreference : PlayerPreferenceValue<int>
{
    public PlayerPreference(string key, int defaultValue) : base(key, defaultValue) { }
    /// <summary>
    /// The default is handed to GetInt, so an unset key returns defaultValue rather than 0.
    /// </summary>
    protected override int load(string k) { return PlayerPrefs.GetInt(k, defaultValue); }
    protected override void save(string k, int value) { PlayerPrefs.SetInt(k, value); }
}

public class PlayerPreferenceFloat : PlayerPreferenceValue<float>
{
    public PlayerPreferenceFloat(string key, float defaultValue) : base(key, defaultValue) { }
    protected override float load(string k) { return PlayerPrefs.GetFloat(k, defaultValue); }
    protected override void save(string k, float value) { PlayerPrefs.SetFloat(k, value); }
}

// bool gardé en int (0 ou 1)
public class PlayerPreferenceBool : PlayerPreferenceValue<bool>
{
    public PlayerPreferenceBool(string key, bool defaultValue) : base(key, defaultValue) { }
    /// <summary>
    /// Stored as 1 or 0. Any nonzero stored int reads back as true.
    /// </summary>
    protected override bool load(string k) { return PlayerPrefs.GetInt(k, defaultValue ? 1 : 0) != 0; }
    protected override void save(string k, bool value) { PlayerPrefs.SetInt(k, value ? 1 : 0); }
}

// DateTime gardé en ticks dans une chaîne
public class PlayerPreferenceDateTime : PlayerPreferenceValue<DateTime>
{
    public PlayerPreferenceDateTime(string key, DateTime defaultValue) : base(key, defaultValue) { }

    protected override DateTime load(string k)
    {
        string s = PlayerPrefs.GetString(k, "");
        // An empty or missing string gives the default. Otherwise the text is parsed as ticks.
        return s == "" ? defaultValue : new DateTime(long.Parse(s));
    }

    /// <summary>
    /// Only Ticks is stored, so a loaded DateTime comes back with Kind Unspecified, whatever Kind
    /// was saved.
    /// </summary>
    protected override void save(string k, DateTime value) { PlayerPrefs.SetString(k, value.Ticks.ToString()); }
}

public class PlayerPreferenceArrayInt : PlayerPreferenceArray<int>
{
    public PlayerPreferenceArrayInt(string key, int defaultValue) : base(key, defaultValue) { }
    protected override int load(string k) { return PlayerPrefs.GetInt(k, defaultValue); }
    protected override void save(string k, int value) { PlayerPrefs.SetInt(k, value); }
}

public class PlayerPreferenceArrayBool : PlayerPreferenceArray<bool>
{
    public PlayerPreferenceArrayBool(string key, bool defaultValue) : base(key, defaultValue) { }
    protected override bool load(string k) { return PlayerPrefs.GetInt(k, defaultValue ? 1 : 0) != 0; }
    protected override void save(string k, bool value) { PlayerPrefs.SetInt(k, value ? 1 : 0); }
}

public class PlayerPreferenceArrayString : PlayerPreferenceArray<string>
{
    public PlayerPreferenceArrayString(string key, string defaultValue) : base(key, defaultValue) { }
    protected override string load(string k) { return PlayerPrefs.GetString(k, defaultValue); }
    protected override void save(string k, string value) { PlayerPrefs.SetString(k, value); }
}
