namespace EE
{
    /// <summary>
    /// Boundaries for an entity.
    /// </summary>
    internal class EntityBounds
    {
        private int ls; // LHS Start.
        private int le; // LHS End.
        private int rs; // RHS Start.
        private int re; // RHS End.
        private int cs; // Comment Start.
        private int ce; // Comment End.

        /// <summary>
        /// LHS Start.
        /// </summary>
        public int LHSStart
        {
            get { return ls; }
            // Values below -1 are ignored and the old value is kept; -1 means unset.
            set { if (value >= -1) { ls = value; } }
        }
        /// <summary>
        /// Start.
        /// </summary>
        public int Start
        {
            // Start is the same field as LHSStart, so setting one changes the other.
            get { return ls; }
            set { if (value >= -1) { ls = value; } }
        }
        /// <summary>
        /// LHS End.
        /// </summary>
        public int LHSEnd
        {
            get { return le; }
            set { if (value >= -1) { le = value; } }
        }
        /// <summary>
        /// End.
        /// </summary>
        public int End
        {
            // End is the same field as LHSEnd.
            get { return le; }
            set { if (value >= -1) { le = value; } }
        }
        /// <summary>
        /// RHS Start.
        /// </summary>
        public int RHSStart
        {
            get { return rs; }
            set { if (value >= -1) { rs = value; } }
        }
        /// <summary>
        /// RHS End.
        /// </summary>
        public int RHSEnd
        {
            get { return re; }
            set { if (value >= -1) { re = value; } }
        }
        /// <summary>
        /// Comment Start.
        /// </summary>
        public int CMTStart
        {
            get { return cs; }
            set { if (value >= -1) { cs = value; } }
        }
        /// <summary>
        /// Comment End.
        /// </summary>
        public int CMTEnd
        {
            get { return ce; }
            set { if (value >= -1) { ce = value; } }
        }
        
        /// <summary>
        /// Class constructor.
        /// </summary>
        public EntityBounds()
        {
            // Every bound starts at -1, meaning unset.
            this.ls = -1;
            this.le = -1;
            this.rs = -1;
            this.re = -1;
            this.cs = -1;
            this.ce = -1;
        }

        /// <summary>
        /// Resets bounds.
        /// </summary>
        public void Reset()
        {
            this.ls = -1;
            this.le = -1;
            this.rs = -1;
            this.re = -1;
            this.cs = -1;
            this.ce = -1;
        }

        /// <summary>
        /// Sets bounds.
        /// </summary>
        /// <param name="lhsStart">LHS Start.</param>
        /// <param name="lhsEnd">LHS End.</param>
        /// <param name="rhsStart">RHS Start.</param>
        /// <param name="rhsEnd">RHS End.</param>
        /// <param name="cmtStart">Comment Start.</param>
        /// <param name="cmtEnd">Comment End.</param>
        public void Set(int lhsStart, int lhsEnd, int rhsStart, int rhsEnd, int cmtStart, int cmtEnd)
        {
            // The setters are used, so any argument below -1 leaves that bound unchanged.
            this.LHSStart = lhsStart;
            this.LHSEnd = lhsEnd;
            this.RHSStart = rhsStart;
            this.RHSEnd = rhsEnd;
            this.CMTStart = cmtStart;
            this.CMTEnd = cmtEnd;
        }

        /// <summary>
        /// Sets bounds.
        /// </summary>
        /// <param name="lhsStart">LHS Start.</param>
        /// <param name="lhsEnd">LHS End.</param>
        /// <param name="rhsStart">RHS Start.</param>
        /// <param name="rhsEnd">RHS End.</param>
        public void Set(int lhsStart, int lhsEnd, int rhsStart, int rhsEnd)
        {
            this.LHSStart = lhsStart;
            this.LHSEnd = lhsEnd;
            this.RHSStart = rhsStart;
            this.RHSEnd = rhsEnd;
            // The comment bounds are always cleared to -1 here.
            this.CMTStart = -1;
            this.CMTEnd = -1;
        }

        /// <summary>
        /// Sets bounds.
        /// </summary>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        public void Set(int start, int end)
        {
            // The two-value form sets the shared start and end and clears the RHS and comment
            // bounds.
            this.Start = start;
            this.End = end;
            this.RHSStart = -1;
            this.RHSEnd = -1;
            this.CMTStart = -1;
            this.CMTEnd = -1;
        }
    }
}
