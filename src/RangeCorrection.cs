using System;

namespace Symenex.IQ.Extensions
{
    /// <summary>
    /// Range Correction Class
    /// </summary>
    class RangeCorrection
    {
        #region Constructors
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="invisibleLengh"></param>
        /// <param name="visibleLength"></param>
        public RangeCorrection(int invisibleLengh, int visibleLength)
        {
            this.InvisibleLength = invisibleLengh;
            this.VisibleLength = visibleLength;
        }
        
        #endregion Constructors
        
        #region Properties
        
        /// <summary>
        /// Get InvisibleLength
        /// </summary>
        public int InvisibleLength
        {
            get;
            private set;
        }
            
        /// <summary>
        /// Get VisibleLength
        /// </summary>
        public int VisibleLength
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Get TotalLength
        /// </summary>
        public int TotalLength
        {
            // Always the sum of the two parts, for example 3 invisible and 12 visible characters
            // give 15.
            get
            {
                return InvisibleLength + VisibleLength;
            }
        }
        
        #endregion
    }
}
