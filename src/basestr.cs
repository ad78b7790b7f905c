using System;

namespace CADImport
{
    // Summary:
    //     Import hatch styles.
    public enum CADHatchStyle
    {
        //
        // Summary:
        //     Returns a hatch mode is Solid.
        hsSolid,
        //
        // Summary:
        //     Returns a hatch mode is Polymensional line.
        hsPatternData,
        //
        // Summary:
        //     Returns a hatch mode is Horizontal.
        hsHorizontal,
        //
        // Summary:
        //     Returns a hatch mode is Vertical.
        hsVertical,
        //
        // Summary:
        //     Returns a hatch mode is Up diagonal (\).
        hsFDiagonal,
        //
        // Summary:
        //     Returns a hatch mode is Down diagonal(/).
        hsBDiagonal,
        //
        // Summary:
        //     Returns a hatch mode is Cross.
        hsCross,
        //
        // Summary:
        //     Returns a hatch mode is Diagonal cross.
        hsDiagCross
    }
    //
    // Summary:
    //     Import hatch types.
    public enum CADHatchType
    {
        //
        // Summary:
        //     Returns a hatch type is undefined hatch type.
        htNone,
        //
        // Summary:
        //     Returns a hatch type is line hatch type.
        htPolyline,
        //
        // Summary:
        //     Returns a hatch type is circle hatch type.
        htCircle,
        //
        // Summary:
        //     Returns a hatch type is ellipse arc hatch type.
        htEllipse,
        //
        // Summary:
        //     Returns a hatch type is spline curve hatch type.
        htSpline,
        //
        // Summary:
        //     Returns a hatch stop type is undefined stop.
        htStop
    }
    //
    // Summary:
    //     Selects a coordinate system.
    public enum CADSpace
    {
        //
        // Summary:
        //     Selects a 2D coordinate system.
        cs2D,
        //
        // Summary:
        //     Selects a 3D coordinate system.
        cs3D,
        //
        // Summary:
        //     Selects a undefined coordinate system.
        csUndefined
    }
    //
    // Summary:
    //     If necessary you can set pozition for importing text from format string.
    public enum CADTextPos
    {
        //
        // Summary:
        //     Undefined position text.
        csNone,
        //
        // Summary:
        //     Fraction position text.
        csFraction,
        //
        // Summary:
        //     New word position text.
        csWord,
        //
        // Summary:
        //     HiWord position text.
        csHiWord,
        //
        // Summary:
        //     LowWord position text.
        csLowWord
    }
    //
    // Summary:
    //     Defines the view.
    public enum CADViewDirection
    {
        //
        // Summary:
        //     Top view.
        vdTop,
        //
        // Summary:
        //     Bottom view.
        vdBottom,
        //
        // Summary:
        //     Left view.
        vdLeft,
        //
        // Summary:
        //     Right view.
        vdRight,
        //
        // Summary:
        //     Front view.
        vdFront,
        //
        // Summary:
        //     Back view.
        vdBack,
        //
        // Summary:
        //     South-west isometric view.
        vdSWIsometric,
        //
        // Summary:
        //     South-esth isometric view.
        vdSEIsometric,
        //
        // Summary:
        //     North-west isometric view.
        vdNWIsometric,
        //
        // Summary:
        //     Norse isometric view.
        vdNEIsometric
    }
    //
    // Summary:
    //     Describes the type of extent being computed.
    public enum ConvSection
    {
        //
        // Summary:
        //     Table supports all of the step objects Layers, LTypes, DimStyles, Style
        csTables,
        //
        // Summary:
        //     The csBlocks contains a Block record
        csBlocks,
        //
        // Summary:
        //     The csEntities contains a form supports all of the step image objects: circle
        //     point, line, poly, arc, ellipse, text, 3D line etc.
        csEntities,
        //
        // Summary:
        //     LTypes describes the layer line type (style).
        csLTypes,
        //
        // Summary:
        //     Layers contains all created layers.
        csLayers,
        //
        // Summary:
        //     Defines the text style information about how Text objects are rendered.
        csStyles,
        //
        // Summary:
        //     DimStyles contains all dim styles.
        csDimStyles,
        //
        // Summary:
        //     BlockRecords contains all blocks box.
        csBlockRecords
    }
    //
    // Summary:
    //     Import visualization mode.
    public enum ImportMode
    {
        //
        // Summary:
        //     Shows an viewing of whole image on screen.
        imView,
        //
        // Summary:
        //     Shows an import of the image into an component.
        imImport
    }
    //
    // Summary:
    //     Defines a context parameters for changing import progress.
    public enum ProgressStage
    {
        //
        // Summary:
        //     Starting of the export.
        psStarting,
        //
        // Summary:
        //     Exporting in process.
        psRunning,
        //
        // Summary:
        //     Ending of the export.
        psEnding
    }
    //
    // Summary:
    //     3Dpoint have 4 state.
    public enum s3DStates
    {
        //
        // Summary:
        //     State X.
        stateX,
        //
        // Summary:
        //     State Y.
        stateY,
        //
        // Summary:
        //     State Z.
        stateZ,
        //
        // Summary:
        //     State XY.
        stateXY
    }
    //
    // Summary:
    //     Axis names.
    public enum Axes
    {
        //
        // Summary:
        //     Axis X.
        axisX,
        //
        // Summary:
        //     Axis Y.
        axisY,
        //
        // Summary:
        //     Axis Z.
        axisZ
    }
    //
    // Summary:
    //     Line type.
    public enum PenStyle
    {
        //
        // Summary:
        //     Solid Line type.
        psSolid,
        //
        // Summary:
        //     Dash Line type.
        psDash,
        //
        // Summary:
        //     Dot Line type.
        psDot,
        //
        // Summary:
        //     Dash Dot Line type.
        psDashDot,
        //
        // Summary:
        //     Dash Dot DOt Line type.
        psDashDotDot,
        //
        // Summary:
        //     Clear Line type.
        psClear,
        //
        // Summary:
        //     Inside Frame Line type.
        psInsideFrame
    }
    // Summary:
    //     CADBorderType.
    public enum CADBorderType
    {
        //
        // Summary:
        //     Border global type.
        btGlobal,
        //
        // Summary:
        //     Border ratio9 type.
        btRatio
    }
    //
    // Summary:
    //     CADDrawMode.
    public enum CADDrawMode
    {
        //
        // Summary:
        //     normal.
        dmNormal,
        //
        // Summary:
        //     black.
        dmBlack,
        //
        // Summary:
        //     gray.
        dmGray
    }

    public delegate void EventHandler(object Sender);

    public struct PlotSettings
    {
        public int plotPaperUnits;
    }

    public delegate void CADEntityProc(CADEntity Ent);

    public struct LineWithBaseP
    {

        public float X1;

        public float Y1;

        public float X2;

        public float Y2;

        public float XB;

        public float YB;
    }

    public delegate void FPointProc(SFPoint P);

    public struct TextParse
    {
        public float offsetX;

        public float offsetY;

        public float paramPI;

        public float paramPL;

        public float paramPT;

        public CADTextPos textPos;
    }
}
