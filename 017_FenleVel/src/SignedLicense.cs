/*
 * Derives license state from a signed string of the form "fields;signature". Data checks the
 * signature over the fields with LicenseSignature, decodes the eleven comma-separated Base64
 * fields into LicenseData, and rejects data meant for another product. State, Message, the owner
 * properties and DaysLeft all go through Data, so each access repeats the parse and the
 * verification. GetState checks the host binding, then turns DaysLeft into an activated or expired
 * state for a product or a trial. Day counts are offsets from the epoch in GetBaseDate, and the
 * caller supplies BaseDate.
 */
using System;
using System.Globalization;
using System.Reflection;
using GrapeCity.Common;

/// <summary>
/// 署名付きライセンスデータからライセンス状態を求めるクラスです
/// </summary>
internal class SignedLicense<T> : ILicense<T> where T : ProductBase, new()
{
    private bool versionUpgrade;
    private bool usesBaseDate;

    public ActivationState State
    {
        get
        {
            ActivationState state;
            string message;
            this.GetState(out state, out message);
            return state;
        }
    }

    public string Message
    {
        get
        {
            ActivationState state;
            string message;
            this.GetState(out state, out message);
            return message;
        }
    }

    public bool IsTrial => this.Data.isTrial;

    /// <summary>
    /// ProductKey exposes the product-codes field, which LicenseFinder.IsCompatible version-checks.
    /// OwnerName, OwnerEmail and ProductHost map to features, extra and owner, and each is empty
    /// for missing or rejected data.
    /// </summary>
    public string ProductKey => this.Data != null ? this.Data.productCodes : string.Empty;

    public string OwnerName => this.Data != null ? this.Data.features : string.Empty;

    public string OwnerEmail => this.Data != null ? this.Data.extra : string.Empty;

    public string ProductHost => this.Data != null ? this.Data.owner : string.Empty;

    public bool IsRuntimeCheckEnabled
    {
        get { return versionUpgrade; }
        set { versionUpgrade = value; }
    }

    public string MachineName
    {
        get
        {
            if (this.Data == null)
                return string.Empty;
            // A machine-locked license reports the current machine name; other licenses report the
            // host field.
            if (this.Data.isMachineLocked)
                return Environment.MachineName;
            return this.Data.host;
        }
    }

    public SignedLicense(string nativeData, bool usesBaseDate, DateTime baseDate)
    {
        this.NativeData = nativeData;
        this.UsesBaseDate = usesBaseDate;
        this.BaseDate = baseDate;
    }

    /// <summary>
    /// ライセンスデータを取得します。
    /// </summary>
    public string NativeData { get; private set; }

    public bool UsesBaseDate
    {
        get { return usesBaseDate; }
        private set { usesBaseDate = value; }
    }

    public bool IsActivated => this.State == ActivationState.ProductActivated;

    public DateTime BaseDate { get; private set; }

    private LicenseData Data
    {
        get
        {
            // Null when parsing or verification fails, or when the product GUID is not that of T.
            var data = Parse(this.NativeData);
            if (data == null)
                return null;
            if (data.productId != this.Product.ProductId)
                return null;
            return data;
        }
    }

    /// <summary>
    /// ライセンスプロダクト定義情報
    /// </summary>
    public T Product => new T();

    /// <summary>
    /// 署名を検証してライセンスデータを取得します。
    /// </summary>
    private static LicenseData Parse(string str)
    {
        // Null or empty text, text without exactly one ';', or a failed signature all give null.
        // Format errors in the fields are caught and also give null.
        if (string.IsNullOrEmpty(str))
            return null;

        var strArray = str.Split(';');

        if (strArray.Length != 2)
            return null;

        // Only the part before ';' is signed; the part after it is the Base64 signature.
        if (!LicenseSignature.VerifySignature(strArray[0], strArray[1]))
            return null;

        try
        {
            return ParseFields(strArray[0]);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// ライセンスデータの各項目を取得します。
    /// </summary>
    private static LicenseData ParseFields(string str)
    {
        if (string.IsNullOrEmpty(str))
            return null;

        var strArray = str.Split(',');

        // The field order is: product GUID, owner, host, machine-lock flag, base days, trial flag,
        // product expiry, trial expiry, product codes, features, extra. Each field is Base64 of
        // UTF-8 text.
        if (strArray.Length != 11)
            return null;

        return new LicenseData()
        {
            productId = Guid.Parse(Base64Decode(strArray[0])),
            owner = Base64Decode(strArray[1]),
            host = Base64Decode(strArray[2]),
            isMachineLocked = bool.Parse(Base64Decode(strArray[3])),
            baseDays = int.Parse(Base64Decode(strArray[4]), CultureInfo.InvariantCulture),
            isTrial = bool.Parse(Base64Decode(strArray[5])),
            productExpiry = int.Parse(Base64Decode(strArray[6]), CultureInfo.InvariantCulture),
            trialExpiry = int.Parse(Base64Decode(strArray[7]), CultureInfo.InvariantCulture),
            productCodes = Base64Decode(strArray[8]),
            features = Base64Decode(strArray[9]),
            extra = Base64Decode(strArray[10])
        };
    }

    private static string Base64Decode(string str)
    {
        // Empty fields decode to empty text, so an empty numeric, flag or GUID field makes
        // ParseFields throw.
        if (string.IsNullOrEmpty(str))
            return string.Empty;
        return System.Text.Encoding.UTF8.GetString(LicenseSignature.FromBase64Url(str));
    }

    /// <summary>
    /// A term of 0 means no limit and gives int.MaxValue. A baseDate more than one day after today
    /// gives -1, which counts as expired. A positive term is an absolute day count from the epoch,
    /// so the result is the days from today to that day. A negative term counts -term days from
    /// baseDate; term -30 with a baseDate ten days ago leaves 20.
    /// </summary>
    private static int DateToTerm(DateTime baseDate, int term)
    {
        if (term == 0)
            return int.MaxValue;

        if (baseDate > DateTime.Today.AddDays(1))
            return -1;

        else if (term > 0)
            return (GetBaseDate(term) - DateTime.Today).Days;
        else
            return (baseDate.Add(new TimeSpan(-term, 0, 0, 0, 0)) - DateTime.Today).Days;
    }

    private static DateTime GetBaseDate(int extension)
    {
        return new DateTime(2000, 1, 1).Add(new TimeSpan(extension, 0, 0, 0, 0));
    }

    /// <summary>
    /// Returns -1 for missing or rejected data. A license that uses a base date is measured against
    /// the trial limit and trialExpiry; other licenses use the license limit and productExpiry.
    /// </summary>
    public int DaysLeft()
    {
        var inf = this.Data;
        if (inf == null)
            return -1;
        return DateToTerm(
            this.UsesBaseDate ? this.GetTrialLimitDate(inf) : this.GetLicenseLimitDate(inf),
            this.UsesBaseDate ? inf.trialExpiry : inf.productExpiry);
    }

    /// <summary>
    /// Returns the earlier of BaseDate and a product limit. Only licenses that are not
    /// machine-locked have such a limit: a positive productExpiry is an absolute day, and a
    /// negative one means -productExpiry days after baseDays. Otherwise the limit is
    /// DateTime.MaxValue, so BaseDate is returned.
    /// </summary>
    private DateTime GetTrialLimitDate(LicenseData inf)
    {
        var baseDate = this.BaseDate;

        var limit = DateTime.MaxValue;
        if (!inf.isMachineLocked)
        {
            if (inf.productExpiry > 0)
                limit = GetBaseDate(inf.productExpiry);
            else if (inf.productExpiry < 0)
                limit = GetBaseDate(inf.baseDays).Add(new TimeSpan(-inf.productExpiry, 0, 0, 0, 0));
        }

        return (limit > baseDate) ? baseDate : limit;
    }

    private DateTime GetLicenseLimitDate(LicenseData inf)
    {
        var baseDate = BaseDate;
        var limit = GetBaseDate(inf.baseDays);

        // For a machine-locked license, a BaseDate later than the baseDays date and before the
        // year 2050 is used in its place.
        if (inf.isMachineLocked == true && baseDate > limit && baseDate.Year < 2050)
        {
            return baseDate;
        }
        return limit;
    }

    public void GetState(out ActivationState state, out string message)
    {
        // A fresh T supplies the ProductId to compare against.
        var pres = Activator.CreateInstance<T>();

        if (string.IsNullOrEmpty(this.NativeData))
        {
            state = ActivationState.NoLicense;
            message = "No License";
            return;
        }

        // Every early return from here on reports InvalidLicense.
        state = ActivationState.InvalidLicense;
        message = "Invalid License";

        var inf = this.Data;
        if (inf == null || inf.productId != pres.ProductId)
        {
            return;
        }

        // Host binding is checked only for licenses that neither use a base date nor are
        // machine-locked.
        if(!UsesBaseDate && !inf.isMachineLocked)
        {
            if (inf.host.StartsWith("**"))
            {
                // A host starting with ** must continue with the hex digit from GetLicenseKeyHash.
                // A host that also ends in -build passes only when IsLicenseCompiler is true. Any
                // other host must equal the machine name exactly.
                if (!inf.host.StartsWith(string.Format("**{0:X}", GetLicenseKeyHash())))
                {
                    return;
                }
                if(inf.host.EndsWith("-build") && !IsLicenseCompiler())
                {
                    return;
                }
            }
            else if (inf.host != Environment.MachineName)
                return;
        }

        var days = this.DaysLeft();
        // Any negative day count, including the -1 from DateToTerm, means expired. The unlimited
        // int.MaxValue gets no days suffix.
        var isTerm = days < 0;
        var daysMessage = (days == int.MaxValue) ? 
            "" : string.Format(CultureInfo.InvariantCulture, " ({0} days left)", days);

        // The trial flag in the data, not UsesBaseDate, decides between trial and product states.
        if (inf.isTrial)
        {
            state = isTerm ? ActivationState.TrialExpired : ActivationState.TrialActivated;
            message = isTerm ?
                "Trial License, Expired" :
                "Trial License, Activated" + daysMessage;
        }
        else
        {
            state = isTerm ? ActivationState.ProductExpired : ActivationState.ProductActivated;
            message = isTerm ? 
                "Product License, Expired" : 
                "Product License, Activated" + daysMessage;
        }
    }

    // マシン名から特徴ビットを重ね合わせで導出
    private static int GetLicenseKeyHash()
    {
        // Each character is rotated left by its index within 16 bits and XORed in, then the low
        // nibbles are folded into 0 to 15. For "AB": 65 ^ 132 = 197, (197 >> 4) ^ 197 = 201, and
        // 201 & 15 = 9, so the host must start with **9.
        string mname = Environment.MachineName;
        short ret = 0;
        for (int i = 0; i < mname.Length; i++)
        {
            short cc = (short)mname[i];
            ret ^= (short)((cc << i) | (cc >> (16 - i)));
        }
        ret = (short)((((ret) >> 4) ^ ret) & 15);
        return ret;
    }

    private static bool IsLicenseCompiler()
    {
        var entry = Assembly.GetEntryAssembly();
        if (entry != null)
        {
            string name = entry.FullName;
            // Both the lc prefix and the token suffix of the entry assembly's full name are
            // matched case-insensitively; a null entry assembly gives false.
            if (name != null &&
                name.StartsWith("lc", StringComparison.OrdinalIgnoreCase) &&
                name.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    private class LicenseData
    {
        /// <summary>
        /// Decoded fields of one license. The day counts are offsets from the epoch in GetBaseDate,
        /// or relative offsets when negative.
        /// </summary>
        public Guid productId;
        public string owner;
        public string host;
        public bool isMachineLocked;
        public int baseDays;
        public bool isTrial;
        public int productExpiry;
        public int trialExpiry;
        public string productCodes;
        public string features;
        public string extra;
    }
}
