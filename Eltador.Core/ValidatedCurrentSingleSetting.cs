/*
 * Wraps an inner setting and checks every value written to ActiveValue: a value that passes is
 * passed on to the inner setting, and a failing one is not stored but kept as the single current
 * error, which INotifyDataErrorInfo reports against ActiveValue. Every PropertyChanged of the
 * inner setting is relayed with this wrapper as sender. A change of ActiveValue reported by the
 * inner setting, whatever caused it, clears a pending error. Writes to a locked setting are
 * dropped.
 */
using System.Collections;
using System.ComponentModel;

namespace Eltador.EltadorSettings;

/// <summary>
/// A setting that checks each value set through <see cref="ActiveValue"/>: a valid value goes on to
/// the inner setting; an invalid one is kept back and reported as a data error (the binding shows
/// it), until a valid value comes.
/// </summary>
public partial class ValidatedCurrentSingleSetting<T> : ICurrentSingleSetting<T>, ICurrentSetting, INotifyDataErrorInfo
{
    private readonly ICurrentSingleSetting<T> _setting;
    private readonly Func<T, ValidationResult> _validate;
    private string? _error;

    public ValidatedCurrentSingleSetting(ICurrentSingleSetting<T> setting, Func<T, ValidationResult> validate)
    {
        _setting = setting;
        _validate = validate;
        // The handler captures this wrapper, so the inner setting's event keeps it reachable for
        // as long as the inner setting is.
        setting.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ActiveValue) && _error is not null)
            {
                SetError(null);
            }
            PropertyChanged?.Invoke(this, e);
        };
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public T ActiveValue
    {
        get => _setting.ActiveValue;
        set
        {
            // A write to a locked setting is ignored without validation, and an existing error
            // stays as it was.
            if (_setting.IsLocked)
            {
                return;
            }
            var result = _validate(value);
            // An invalid result with null ErrorContent is stored as an empty string, because
            // HasErrors and GetErrors test the error for null, not for emptiness.
            SetError(result.IsValid ? null : result.ErrorContent ?? string.Empty);
            if (result.IsValid)
            {
                _setting.ActiveValue = value;
            }
        }
    }

    object? ICurrentSetting.ActiveValue => ActiveValue;

    public T SerializedValue
    {
        get => _setting.SerializedValue;
        set => _setting.SerializedValue = value;
    }

    public bool IsLocked => _setting.IsLocked;

    public bool CanSetToDefault => _setting.CanSetToDefault;

    public bool HasErrors => _error is not null;

    /// <summary>
    /// The one error is returned for a null or empty property name (the whole object) or for
    /// ActiveValue; any other name gets an empty array.
    /// </summary>
    public IEnumerable GetErrors(string? propertyName) =>
        _error is not null && (string.IsNullOrEmpty(propertyName) || propertyName == nameof(ActiveValue)) ? new[] { _error } : Array.Empty<string>();

    public bool SetToDefault() => _setting.SetToDefault();

    public void SetLockedState(bool isLocked, T lockedValue)
    {
        // Locking clears the error, since writes are ignored from then on and the error could
        // otherwise never be cleared by a valid value.
        if (isLocked)
        {
            SetError(null);
        }
        _setting.SetLockedState(isLocked, lockedValue);
    }

    private void SetError(string? error)
    {
        // The string equality check means that repeating the same error, or clearing when there is
        // none, raises no events.
        if (_error == error)
        {
            return;
        }
        _error = error;
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(ActiveValue)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasErrors)));
    }
}
