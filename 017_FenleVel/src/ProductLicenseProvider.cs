/*
 * Connects product licensing to the ComponentModel LicenseProvider mechanism. GetLicense gets
 * license data through the overridable GetLicenseData, which by default is
 * ProductLicenses<T>.RunTimeLicense. Only when exceptions are allowed does it throw
 * LicenseException for a missing license, fire the one-time activation notification for states
 * other than ProductActivated, and end the process for an inactive license that uses a base date.
 * Subclasses change this behaviour through the virtual hooks. The notification field is static, so
 * there is one per closed type T.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using GrapeCity.Common;
using GrapeCity.Common.Resources;

internal class ProductLicenseProvider<T> : LicenseProvider where T : ProductBase, new()
{
    /// <summary>
    /// アクティベーション通知を一度だけ行うために利用するフィールド
    /// </summary>
    private static NotificationHandler notificationHandler;
    /// <summary>
    /// 生成時にアクティベーション通知を行うクラス
    /// </summary>
    class NotificationHandler
    {
        /// <summary>
        /// All the work is done in the constructor, so creating the handler is the notification.
        /// </summary>
        public NotificationHandler(ProductLicenseProvider<T> lic, T p, ActivationState a, ILicense<T> lp, object o)
        {
            lic.OnActivationNotified(p, a, lp, o);
        }
    }
    /// <summary>
    /// [LicenseProvider] ライセンス情報を取得します。
    /// </summary>
    public sealed override License GetLicense(LicenseContext context, Type type, object obj, bool allowException)
    {
        ILicense<T> licenseData = null;

        // When allowException is false, any failure is swallowed and licenseData stays null, so
        // the method returns null below.
        try
        {
            licenseData = this.GetLicenseData(context, type, obj);
        }
        catch (Exception ex)
        {
            if (allowException)
            {
                // IO and access errors are rethrown as new exceptions without the original message
                // or stack trace; any other exception is rethrown unchanged.
                if (ex is IOException) { throw new IOException(); }
                else if (ex is UnauthorizedAccessException) { throw new UnauthorizedAccessException(); }
                else { throw; }
            }
        }

        if (licenseData == null)
        {
            if (allowException)
            {
                string message = null;

                // A fallback license from a subclass still ends in LicenseException. The
                // notification fires first, and the exception message comes from LicenseResource.i
                // for the NoLicense state.
                licenseData = this.GetFallbackLicense();

                if (licenseData != null)
                {
                    this.NotifyActivation(licenseData.Product, ActivationState.NoLicense, licenseData, obj);

                    LicenseDetails details;
                    message = LicenseResource.i(
                        licenseData.Product, licenseData.UsesBaseDate, ActivationState.NoLicense, 0, out details);
                }
                else if (obj != null)
                {
                    // The resource key is RunNotExistBody or DesignNotExistBody depending on
                    // LicenseManager.UsageMode, and it is formatted with the type name of obj.
                    // With obj null and no fallback, the exception carries a null message.
                    string resourceKey = (LicenseManager.UsageMode == LicenseUsageMode.Runtime ? "Run" : "Design") + "NotExistBody";
                    resourceKey = LicenseResource.aw.GetString(resourceKey, LicenseResource.ax);
                    message = string.Format(resourceKey, obj.GetType().ToString());
                }

                throw new LicenseException(type, obj, message);
            }
            else
                return null;
        }

        T data;
        ActivationState state;
        string platform;

        data = licenseData.Product;
        // The state message goes into platform and becomes the returned LicenseKey. From
        // SignedLicense it is, for example, "Product License, Activated (12 days left)".
        licenseData.GetState(out state, out platform);

        if (allowException)
        {
            if (this.IsActivationRequired(data, state, licenseData, obj))
            {
                this.NotifyActivation(data, state, licenseData, obj);
            }
            // With the default hooks, any state other than ProductActivated or TrialActivated ends
            // the process here, but only for licenses that use a base date.
            if (licenseData.UsesBaseDate && this.ShouldShowTrialBox(data, state, licenseData, obj))
            {
                this.ExitApplication(data, state, licenseData, obj);
            }
        }
        return new KeyLicense(platform);
    }

    /// <summary>
    /// [LicenseProvider] ライセンス情報を取得します。
    /// </summary>
    protected virtual ILicense<T> GetLicenseData(LicenseContext context, Type type, object obj)
    {
        return this.GetRunTimeLicenseData();
    }

    /// <summary>
    /// 実行時ライセンス情報を取得します。
    /// </summary>
    protected virtual ILicense<T> GetRunTimeLicenseData()
    {
        return ProductLicenses<T>.RunTimeLicense;
    }

    /// <summary>
    /// アクティベーション通知を一度だけ行います。
    /// </summary>
    public virtual void NotifyActivation(T p, ActivationState a, ILicense<T> lp, object o)
    {
        // Once the first handler is stored, later calls do nothing, whatever their arguments. If
        // OnActivationNotified throws, the field stays null and the next call tries again.
        if(notificationHandler == null)
        {
            notificationHandler = new NotificationHandler(this, p, a, lp, o);
        }
    }

    /// <summary>
    /// ランタイム アクティベーション判定を実行します。
    /// </summary>
    protected virtual bool IsActivationRequired(T p, ActivationState a, ILicense<T> lp, object o)
    {
        // By default every state except ProductActivated counts, TrialActivated included.
        return (a != ActivationState.ProductActivated);
    }

    /// <summary>
    /// アクティベーション通知時の処理を実行します。
    /// </summary>
    protected virtual void OnActivationNotified(T p, ActivationState a, ILicense<T> lp, object o)
    {
        // nothing to do.
    }

    /// <summary>
    /// ライセンス表示情報を取得します。
    /// </summary>
    protected System.Tuple<string, LicenseCategory, string> BuildLicenseMessage(T p, ActivationState a, ILicense<T> lp)
    {
        var trial = lp.UsesBaseDate;
        var days = lp.DaysLeft();

        var copyright = LicenseResource.b();
        var state = LicenseResource.a(a);
        var message = LicenseResource.g(p, trial, a, days);
        LicenseDetails details;
        var information = LicenseResource.i(p, trial, a, days, out details);
        var mail = LicenseResource.f();
        var detail = LicenseResource.m(p, trial, a,
            lp.BaseDate, lp.MachineName, lp.ProductHost);

        // The text is laid out as: message, blank line, information, blank line, mail, then a
        // dashed rule and detail, joined with Environment.NewLine.
        var text = string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "{0}{4}{4}{1}{4}{4}{2}{4}--------------------------------------------------------------{4}{3}",
            message, information, mail, detail, Environment.NewLine);

        return new Tuple<string, LicenseCategory, string>(copyright, state, text);
    }

    protected virtual bool ShouldShowTrialBox(T p, ActivationState a, ILicense<T> lp, object o)
    {
        return (a != ActivationState.ProductActivated) &&
              (a != ActivationState.TrialActivated);
    }

    protected virtual void ExitApplication(T p, ActivationState a, ILicense<T> lp, object o)
    {
        // Ends the whole process with exit code 0.
        Environment.Exit(0);
    }

    /// <summary>
    /// エントリアセンブリが UserControlTestContainer かどうかを取得します。
    /// </summary>
    protected virtual bool IsUserControlTestContainer()
    {
        // A null entry assembly gives false. Otherwise the check is a case-insensitive prefix
        // match on the full assembly name.
        var entry = Assembly.GetEntryAssembly();
        if (entry != null)
        {
            if (entry.FullName.StartsWith("UserControlTestContainer",
                    StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    /// <summary>
    /// ライセンス情報が見つからない場合に代わりのライセンス情報を取得します。
    /// </summary>
    /// <returns></returns>
    protected virtual ILicense<T> GetFallbackLicense()
    {
        // The default supplies no fallback, so a missing license throws with the type-name
        // message.
        return null;
    }

    /// <summary>
    /// ライセンスマネージャが存在すれば起動します。
    /// </summary>
    internal static void LaunchLicenseManager()
    {
        // If gclm.exe exists under the common application data folder, it is started through the
        // shell and not waited for; otherwise nothing happens.
        var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GrapeCity", "gclm", "gclm.exe");
        if (File.Exists(path))
        {
            var processInfo = new ProcessStartInfo();
            processInfo.FileName = path;
            processInfo.UseShellExecute = true;
            Process.Start(processInfo);
        }
    }
}
