using UnityEngine;
public class NumberRange {
    private float _lowerValue;
    private float _upperValue;
    /// <summary>
    /// Constructor. Sets lower and upper values.
    /// </summary>
    /// <param name="lowerValue"></param>
    /// <param name="upperValue"></param>
    public NumberRange(float lowerValue, float upperValue) {
        _lowerValue = lowerValue;
        _upperValue = upperValue;
    }
    /// <summary>
    /// Constructor. Parses level range and set LowerValue and UpperValue properties.
    /// </summary>
    /// <param name="range">Parsing string to set start and end edge numbers</param>
    public NumberRange(string range) {
        range = range.Trim();
        string[] stringRanges = range.Split(new string[] { "-" }, System.StringSplitOptions.None);
        if (stringRanges.Length == 2) {
            _lowerValue = float.Parse(stringRanges[0]);
            _upperValue = float.Parse(stringRanges[1]);
        } else {
            Debug.LogError("Level range is invalid (" + range + ")");
            return;
        }
    }

    /// <summary>
    /// Lower value.
    /// </summary>
    public float LowerValue {
        get { return _lowerValue; }
    }
    /// <summary>
    /// Upper value.
    /// </summary>
    public float UpperValue {
        get { return _upperValue; }
    }
    /// <summary>
    /// Return true, if 'value' in current range,else return false
    /// </summary>
    /// <param name="value">Choisen randome value to check in source function</param>
    /// <returns></returns>
    public bool IsInRange(float value) {
        if ((value > _lowerValue && value < _upperValue) || (value == _lowerValue || value == _upperValue)) {
            return true;
        }
        return false;
    }
}
