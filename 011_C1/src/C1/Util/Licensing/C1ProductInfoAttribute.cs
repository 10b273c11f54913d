/*
 * Marks a class or assembly, possibly several times, with a product code and GUID pair that stay
 * read-only after construction. GetProductInfoAttributes returns the marks placed on the assembly
 * that contains this class.
 */
using System;
using System.Reflection;



namespace C1.Util.Licensing

{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
    internal class C1ProductInfoAttribute : Attribute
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

        public static C1ProductInfoAttribute[] GetProductInfoAttributes()
        {
            // Only attributes placed directly on this assembly are returned, not those placed on
            // its classes.
            return Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(C1ProductInfoAttribute), false) as C1ProductInfoAttribute[];
        }
    }
}
