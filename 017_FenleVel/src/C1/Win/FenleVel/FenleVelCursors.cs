using System.Windows.Forms;
using System.Reflection;

namespace C1.Win.FenleVel
{
    /// <summary>
    /// Provides a container for a list of cursors used in preview pane.
    /// </summary>
    public class FenleVelCursors
    {
        /// <summary>
        /// Per-instance values start as references to the shared defaults, so setting one of these
        /// properties never alters the cursor another instance uses; replacing a value here does
        /// not touch the shared static field.
        /// </summary>
        private Cursor _handHover;
        private Cursor _handGrab;
        private Cursor _zoomIn;
        private Cursor _zoomOut;
        private Cursor _zoomNone;
        private Cursor _marginsHide;
        private Cursor _marginsShow;
        private Cursor _marginsHideH;
        private Cursor _marginsShowH;
        private Cursor _marginsHideV;
        private Cursor _marginsShowV;
        private Cursor _panMarker;
        private Cursor _panMarkerNS;
        private Cursor _panMarkerEW;
        private Cursor _panMarkerN;
        private Cursor _panMarkerS;
        private Cursor _panMarkerE;
        private Cursor _panMarkerW;
        private Cursor _panMarkerNE;
        private Cursor _panMarkerSE;
        private Cursor _panMarkerNW;
        private Cursor _panMarkerSW;

        /// <summary>
        /// These shared defaults double as the identity marks for the ShouldSerialize methods: a
        /// property counts as changed only while it refers to a different Cursor object than the
        /// one stored here, so the comparison is by reference, not by image.
        /// </summary>
        private static Cursor s_handHover = null;
        private static Cursor s_handGrab = null;
        private static Cursor s_zoomIn = null;
        private static Cursor s_zoomOut = null;
        private static Cursor s_zoomNone = null;
        private static Cursor s_marginsHide = null;
        private static Cursor s_marginsShow = null;
        private static Cursor s_marginsHideH = null;
        private static Cursor s_marginsShowH = null;
        private static Cursor s_marginsHideV = null;
        private static Cursor s_marginsShowV = null;

        /// <summary>
        /// Runs once per process, before any instance exists, so every FenleVelCursors shares the
        /// same eleven custom cursor objects loaded from the embedded resources of the assembly
        /// that holds FenleVelPane. If a resource name does not match a compiled-in .cur file, the
        /// stream is null and the Cursor constructor fails here, which makes the type unusable for
        /// the rest of the process.
        /// </summary>
        static FenleVelCursors()
        {
            Assembly a = Assembly.GetAssembly(typeof(FenleVelPane));
            s_handHover = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.hand-hover.cur"));
            s_handGrab = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.hand-grab.cur"));
            s_zoomIn = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.zoom-in.cur"));
            s_zoomOut = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.zoom-out.cur"));
            s_zoomNone = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.zoom-none.cur"));
            s_marginsHide = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.margins-hide.cur"));
            s_marginsShow = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.margins-show.cur"));
            s_marginsHideH = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.margins-hide-h.cur"));
            s_marginsShowH = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.margins-show-h.cur"));
            s_marginsHideV = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.margins-hide-v.cur"));
            s_marginsShowV = new Cursor(a.GetManifestResourceStream("C1.Win.FenleVel.Resources.margins-show-v.cur"));
        }

        /// <summary>
        /// Every new instance starts with all cursors at their defaults, so ShouldSerialize returns
        /// false for each until a property is set to another object.
        /// </summary>
        public FenleVelCursors()
        {
            Initialize();
        }

        // Initialize all properties to their default values.
        private void Initialize()
        {
            // thisExe is not read anywhere below; all resource loading happens in the static
            // constructor.
            Assembly thisExe = Assembly.GetAssembly(typeof(FenleVelPane));
            _handHover = s_handHover;
            _handGrab = s_handGrab;
            _zoomIn = s_zoomIn;
            _zoomOut = s_zoomOut;
            _zoomNone = s_zoomNone;
            _marginsHide = s_marginsHide;
            _marginsShow = s_marginsShow;
            _marginsHideH = s_marginsHideH;
            _marginsShowH = s_marginsShowH;
            _marginsHideV = s_marginsHideV;
            _marginsShowV = s_marginsShowV;
            // The pan markers use stock Windows Forms cursors instead of embedded resources, and
            // their Reset and ShouldSerialize methods compare against the same Cursors members
            // assigned here, so a default changed in this method must also be changed in the
            // matching pair below.
            _panMarker = Cursors.NoMove2D;
            _panMarkerNS = Cursors.NoMoveVert;
            _panMarkerEW = Cursors.NoMoveHoriz;
            _panMarkerN = Cursors.PanNorth;
            _panMarkerS = Cursors.PanSouth;
            _panMarkerE = Cursors.PanEast;
            _panMarkerW = Cursors.PanWest;
            _panMarkerNE = Cursors.PanNE;
            _panMarkerSE = Cursors.PanSE;
            _panMarkerNW = Cursors.PanNW;
            _panMarkerSW = Cursors.PanSW;
        }

        /// <summary>
        /// Gets or sets the hand hovering cursor.
        /// </summary>
        [C1Description("FenleVelCursors.HandHover", "Gets or sets the hand hovering cursor.")]
        public Cursor HandHover
        {
            get { return _handHover; }
            set { _handHover = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeHandHover()
        {
            // Reference comparison: assigning a new Cursor made from the same file still counts as
            // a change and is written out.
            return _handHover != s_handHover;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetHandHover()
        {
            _handHover = s_handHover;
        }

        /// <summary>
        /// Gets or sets the hand grabbing cursor.
        /// </summary>
        [C1Description("FenleVelCursors.HandGrab", "Gets or sets the hand grabbing cursor.")]
        public Cursor HandGrab
        {
            get { return _handGrab; }
            set { _handGrab = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeHandGrab()
        {
            return _handGrab != s_handGrab;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetHandGrab()
        {
            _handGrab = s_handGrab;
        }

        /// <summary>
        /// Gets or sets the zoom in cursor.
        /// </summary>
        [C1Description("FenleVelCursors.ZoomIn", "Gets or sets the zoom in cursor.")]
        public Cursor ZoomIn
        {
            get { return _zoomIn; }
            set { _zoomIn = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeZoomIn()
        {
            return _zoomIn != s_zoomIn;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetZoomIn()
        {
            _zoomIn = s_zoomIn;
        }

        /// <summary>
        /// Gets or sets the zoom out cursor.
        /// </summary>
        [C1Description("FenleVelCursors.ZoomOut", "Gets or sets the zoom out cursor.")]
        public Cursor ZoomOut
        {
            get { return _zoomOut; }
            set { _zoomOut = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeZoomOut()
        {
            return _zoomOut != s_zoomOut;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetZoomOut()
        {
            _zoomOut = s_zoomOut;
        }

        /// <summary>
        /// Gets or sets the zoom disabled cursor.
        /// </summary>
        [C1Description("FenleVelCursors.ZoomNone", "Gets or sets the zoom disabled cursor.")]
        public Cursor ZoomNone
        {
            get { return _zoomNone; }
            set { _zoomNone = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeZoomNone()
        {
            return _zoomNone != s_zoomNone;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetZoomNone()
        {
            _zoomNone = s_zoomNone;
        }

        /// <summary>
        /// Gets or sets the hide margins cursor.
        /// </summary>
        [C1Description("FenleVelCursors.MarginsHide", "Gets or sets the hide margins cursor.")]
        public Cursor MarginsHide
        {
            get { return _marginsHide; }
            set { _marginsHide = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeMarginsHide()
        {
            return _marginsHide != s_marginsHide;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetMarginsHide()
        {
            _marginsHide = s_marginsHide;
        }

        /// <summary>
        /// Gets or sets the show margins cursor.
        /// </summary>
        [C1Description("FenleVelCursors.MarginsShow", "Gets or sets the show margins cursor.")]
        public Cursor MarginsShow
        {
            get { return _marginsShow; }
            set { _marginsShow = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeMarginsShow()
        {
            return _marginsShow != s_marginsShow;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetMarginsShow()
        {
            _marginsShow = s_marginsShow;
        }

        /// <summary>
        /// Gets or sets the hide horizontal margins cursor.
        /// </summary>
        [C1Description("FenleVelCursors.MarginsHideH", "Gets or sets the hide horizontal margins cursor.")]
        public Cursor MarginsHideH
        {
            get { return _marginsHideH; }
            set { _marginsHideH = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeMarginsHideH()
        {
            return _marginsHideH != s_marginsHideH;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetMarginsHideH()
        {
            _marginsHideH = s_marginsHideH;
        }

        /// <summary>
        /// Gets or sets the show horizontal margins cursor.
        /// </summary>
        [C1Description("FenleVelCursors.MarginsShowH", "Gets or sets the show horizontal margins cursor.")]
        public Cursor MarginsShowH
        {
            get { return _marginsShowH; }
            set { _marginsShowH = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeMarginsShowH()
        {
            return _marginsShowH != s_marginsShowH;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetMarginsShowH()
        {
            _marginsShowH = s_marginsShowH;
        }

        /// <summary>
        /// Gets or sets the hide vertical margins cursor.
        /// </summary>
        [C1Description("FenleVelCursors.MarginsHideV", "Gets or sets the hide vertical margins cursor.")]
        public Cursor MarginsHideV
        {
            get { return _marginsHideV; }
            set { _marginsHideV = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeMarginsHideV()
        {
            return _marginsHideV != s_marginsHideV;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetMarginsHideV()
        {
            _marginsHideV = s_marginsHideV;
        }

        /// <summary>
        /// Gets or sets the show vertical margins cursor.
        /// </summary>
        [C1Description("FenleVelCursors.MarginsShowV", "Gets or sets the show vertical margins cursor.")]
        public Cursor MarginsShowV
        {
            get { return _marginsShowV; }
            set { _marginsShowV = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializeMarginsShowV()
        {
            return _marginsShowV != s_marginsShowV;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetMarginsShowV()
        {
            _marginsShowV = s_marginsShowV;
        }

        /// <summary>
        /// Gets or sets the pan marker cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarker", "Gets or sets the pan marker cursor.")]
        public Cursor PanMarker
        {
            get { return _panMarker; }
            set { _panMarker = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarker()
        {
            return _panMarker != Cursors.NoMove2D;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarker()
        {
            _panMarker = Cursors.NoMove2D;
        }

        /// <summary>
        /// Gets or sets the pan marker (north-south) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerNS", "Gets or sets the pan marker (north-south) cursor.")]
        public Cursor PanMarkerNS
        {
            get { return _panMarkerNS; }
            set { _panMarkerNS = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerNS()
        {
            return _panMarkerNS != Cursors.NoMoveVert;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerNS()
        {
            _panMarkerNS = Cursors.NoMoveVert;
        }

        /// <summary>
        /// Gets or sets the pan marker (east-west) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerEW", "Gets or sets the pan marker (east-west) cursor.")]
        public Cursor PanMarkerEW
        {
            get { return _panMarkerEW; }
            set { _panMarkerEW = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerEW()
        {
            return _panMarkerEW != Cursors.NoMoveHoriz;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerEW()
        {
            _panMarkerEW = Cursors.NoMoveHoriz;
        }

        /// <summary>
        /// Gets or sets the pan marker (north) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerN", "Gets or sets the pan marker (north) cursor.")]
        public Cursor PanMarkerN
        {
            get { return _panMarkerN; }
            set { _panMarkerN = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerN()
        {
            return _panMarkerN != Cursors.PanNorth;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerN()
        {
            _panMarkerN = Cursors.PanNorth;
        }

        /// <summary>
        /// Gets or sets the pan marker (south) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerS", "Gets or sets the pan marker (south) cursor.")]
        public Cursor PanMarkerS
        {
            get { return _panMarkerS; }
            set { _panMarkerS = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerS()
        {
            return _panMarkerS != Cursors.PanSouth;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerS()
        {
            _panMarkerS = Cursors.PanSouth;
        }

        /// <summary>
        /// Gets or sets the pan marker (east) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerE", "Gets or sets the pan marker (east) cursor.")]
        public Cursor PanMarkerE
        {
            get { return _panMarkerE; }
            set { _panMarkerE = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerE()
        {
            return _panMarkerE != Cursors.PanEast;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerE()
        {
            _panMarkerE = Cursors.PanEast;
        }

        /// <summary>
        /// Gets or sets the pan marker (west) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerW", "Gets or sets the pan marker (west) cursor.")]
        public Cursor PanMarkerW
        {
            get { return _panMarkerW; }
            set { _panMarkerW = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerW()
        {
            return _panMarkerW != Cursors.PanWest;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerW()
        {
            _panMarkerW = Cursors.PanWest;
        }

        /// <summary>
        /// Gets or sets the pan marker (north-east) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerNE", "Gets or sets the pan marker (north-east) cursor.")]
        public Cursor PanMarkerNE
        {
            get { return _panMarkerNE; }
            set { _panMarkerNE = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerNE()
        {
            return _panMarkerNE != Cursors.PanNE;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerNE()
        {
            _panMarkerNE = Cursors.PanNE;
        }

        /// <summary>
        /// Gets or sets the pan marker (south-east) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerSE", "Gets or sets the pan marker (south-east) cursor.")]
        public Cursor PanMarkerSE
        {
            get { return _panMarkerSE; }
            set { _panMarkerSE = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerSE()
        {
            return _panMarkerSE != Cursors.PanSE;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerSE()
        {
            _panMarkerSE = Cursors.PanSE;
        }

        /// <summary>
        /// Gets or sets the pan marker (north-west) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerNW", "Gets or sets the pan marker (north-west) cursor.")]
        public Cursor PanMarkerNW
        {
            get { return _panMarkerNW; }
            set { _panMarkerNW = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerNW()
        {
            return _panMarkerNW != Cursors.PanNW;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerNW()
        {
            _panMarkerNW = Cursors.PanNW;
        }

        /// <summary>
        /// Gets or sets the pan marker (south-west) cursor.
        /// </summary>
        [C1Description("FenleVelCursors.PanMarkerSW", "Gets or sets the pan marker (south-west) cursor.")]
        public Cursor PanMarkerSW
        {
            get { return _panMarkerSW; }
            set { _panMarkerSW = value; }
        }

        /// <summary>
        /// This method returns whether the cursor should be serialized.
        /// </summary>
        protected bool ShouldSerializePanMarkerSW()
        {
            return _panMarkerSW != Cursors.PanSW;
        }

        /// <summary>
        /// This method resets the cursor value to the default.
        /// </summary>
        public void ResetPanMarkerSW()
        {
            _panMarkerSW = Cursors.PanSW;
        }
    }
}
