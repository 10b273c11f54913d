using global::System;
using global::System.Reflection;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Records a product code and GUID on an assembly or class. Several may be applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    class C1ProductInfoAttribute : Attribute
    {
        private string _productCode;
        private string _productGUID;

        public C1ProductInfoAttribute(string productCode, string productGUID)
        {
            _productCode = productCode;
            _productGUID = productGUID;
        }

        public string ProductCode
        {
            get { return _productCode; }
        }

        public string ProductGUID
        {
            get { return _productGUID; }
        }

        /// <summary>
        /// Reads only the assembly that contains this code, without inherited attributes.
        /// </summary>
        public static C1ProductInfoAttribute[] GetProductInfoAttributes()
        {
            object[] productInfoAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(C1ProductInfoAttribute), false);
            return productInfoAttributes as C1ProductInfoAttribute[];
        }
    }
}
