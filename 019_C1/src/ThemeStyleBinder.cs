/*
 * Connects a rule engine, a tooltip rules host and a theme provider. Styles are applied to the
 * host once on construction and again whenever the theme provider reports a change. Property
 * changes on the engine hide and/or reshow the host, and tooltip events from the host are passed
 * on to the engine. Dispose detaches the three handlers again.
 */
using System;
using System.ComponentModel;

using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;

/// <summary>
/// Keeps a rules panel in step with the rule engine and the current theme.
/// </summary>
internal class ThemeStyleBinder : IDisposable
{
    private IRuleEngine _rules;
    private ITooltipRulesHost _repeater;
    private RulesManagerThemeProvider _manager;

    public ThemeStyleBinder(IRuleEngine rules, ITooltipRulesHost repeater,
        RulesManagerThemeProvider manager)
    {
        _rules = rules;
        _repeater = repeater;
        _manager = manager;

        // Styles are applied before the handlers are attached, so the host is styled even if the
        // theme never changes.
        ApplyStyle();

        _rules.PropertyChanged += rules_PropertyChanged;
        _repeater.TooltipShowing += repeater_BeforeTooltipShow;
        _manager.PropertyChanged += _manager_PropertyChanged;
    }

    #region Private Methods
    private void ApplyStyle()
    {
        // Any property change on the theme provider reapplies the whole current theme.
        _repeater.ApplyStyles((RulesManagerStyles)_manager.CurrentTheme);
    }
    private void _manager_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        ApplyStyle();
    }

    private void repeater_BeforeTooltipShow(object sender, BeforeTooltipShowEventArgs e)
    {
        if (_rules != null)
            _rules.RaiseTooltipShowing(e);
    }

    private void rules_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A change to Sources only hides the host. A null or empty name, which means all
        // properties changed, hides and then shows it. Any other named property only shows it.
        if (e.PropertyName == "Sources")
        {
            _repeater.Hide();
            return;
        }
        if (String.IsNullOrEmpty(e.PropertyName))
        {
            _repeater.Hide();
        }
        _repeater.Show();
    }
    #endregion

    #region Dispose
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_rules?.Rules != null)
                _rules.PropertyChanged -= rules_PropertyChanged;
            if (_repeater != null)
                _repeater.TooltipShowing -= repeater_BeforeTooltipShow;
            if (_manager != null)
                _manager.PropertyChanged -= _manager_PropertyChanged;
        }
    }
    #endregion
}
