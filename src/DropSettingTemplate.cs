/*
 * Maps a level to a drop amount, and optionally to a second parameter, for one drop type. The
 * amounts, ranges and parameters are held in parallel lists, and entry i belongs to range i.
 * Lookups return the first range containing the level, or the last entry for a level above the
 * last range. Otherwise they return zero. The overloads without arguments use the player's current
 * level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DropSettingTemplate
{
    private DropType _type;
    private List<NumberRange> _ranges = new List<NumberRange>();
    private List<float> _values = new List<float>();
    private List<float> _parameters = new List<float>();

    public DropSettingTemplate(DropType type)
    {
        _type = type;
    }

    public DropType Type
    {
        get { return _type; }
    }

    public void AddValueForRange(float value, float lowerValue, float upperValue)
    {
        _values.Add(value);
        NumberRange temp = new NumberRange(lowerValue, upperValue);
        _ranges.Add(temp);
    }

    public void AddValueForRange(float value, NumberRange range)
    {
        _values.Add(value);
        _ranges.Add(range);
    }

    public void AddValueAndParameterForRange(float value, float parameter, NumberRange range)
    {
        _values.Add(value);
        _parameters.Add(parameter);
        _ranges.Add(range);
    }

    public float GetValue(float level)
    {
        for (int i = 0; i < _ranges.Count; i++)
        {
            if (_ranges[i].IsInRange(level))
            {
                return _values[i];
            }
            // The fallback looks only at the last range's upper bound, so ranges should be added
            // in ascending order. For example, with ranges 1–10 → 5 and 11–20 → 8, level 25
            // returns 8. A level of 0 or below that matches no range returns 0.
            if (i == _ranges.Count - 1 && level > 0 && level > _ranges[i].UpperValue)
            {
                return _values[i];
            }
        }
        return 0f;
    }

    public float GetValue()
    {
        int playerLevel = SA_Singleton<PlayerData>.Instance.Player.Level;
        return GetValue(playerLevel);
    }

    public Vector2 GetValueAndParameter(float level)
    {
        for (int i = 0; i < _ranges.Count; i++)
        {
            if (_ranges[i].IsInRange(level))
            {
                return new Vector2(_values[i], _parameters[i]);
            }
            if (i == _ranges.Count - 1 && level > 0 && level > _ranges[i].UpperValue)
            {
                return new Vector2(_values[i], _parameters[i]);
            }
        }
        // Zero for both components when no range matches and the level is not above the last
        // range.
        return Vector2.zero;
    }

    public Vector2 GetValueAndParameter()
    {
        int playerLevel = SA_Singleton<PlayerData>.Instance.Player.Level;
        return GetValueAndParameter(playerLevel);
    }
    
}
