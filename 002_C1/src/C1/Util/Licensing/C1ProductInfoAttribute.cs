using System;
using System.Reflection;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Defines product information for C1 products.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    internal class C1ProductInfoAttribute : Attribute
    {
        private string _productCode;
        private string _productGUID;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ProductInfoAttribute"/> class.
        /// </summary>
        /// <param name="productCode">Code of the product.</param>
        /// <param name="productGUID">Product GUID.</param>
        public C1ProductInfoAttribute(string productCode, string productGUID)
        {
            // Both values are stored exactly as passed; neither is checked for null or format.
            _productCode = productCode;
            _productGUID = productGUID;
        }

        /// <summary>
        /// Gets product code.
        /// </summary>
        public string ProductCode
        {
            get { return _productCode; }
        }

        /// <summary>
        /// Gets product GUID.
        /// </summary>
        public string ProductGUID
        {
            get { return _productGUID; }
        }

        /// <summary>
        /// Gets an array of <see cref="C1ProductInfoAttribute"/> that are declared on the current assembly.
        /// </summary>
        /// <returns>An <c>C1ProductInfoAttribute[]</c> containing the <c>C1ProductInfoAttribute</c>
        /// objects defined on the current assembly.</returns>
        public static C1ProductInfoAttribute[] GetProductInfoAttributes()
        {
            // The cast yields an empty array when no attribute is declared, and reads only this
            // assembly, not the caller's.
            return Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(C1ProductInfoAttribute), false)
                as C1ProductInfoAttribute[];
        }
    }
}
