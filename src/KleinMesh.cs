/*
 * Builds a flat mesh that draws a puzzle scene from PoincareMath positions converted with
 * PoincareToKlein: a ring of radius about 1, line segments, two toothed gears, optional input
 * dots, and the puzzle's tiles and frames. Every shape appends groups of four vertices and four
 * UVs to two shared lists. GenerateMeshVertices fills these lists, uploads them and records
 * numQuads. GenerateMeshTriangles must run after it, because it turns each group of four into two
 * triangles using that count. Gear angles, the controllable flag, tiles and frames are read from a
 * KleinPuzzle component on the same GameObject, and the whole mesh is rebuilt every frame while
 * the renderer is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class KleinMesh : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Start runs, because Start hands it the generated mesh.
    /// </summary>
    public MeshFilter filter;
    /// <summary>
    /// Created once in Start and reused on every rebuild. The null check in Start stops a second
    /// Mesh from being made.
    /// </summary>
    Mesh mesh;
    /// <summary>
    /// Written by GenerateMeshVertices as vertex count / 4 and read by GenerateMeshTriangles, so
    /// the two methods must run in that order.
    /// </summary>
    int numQuads;
    /// <summary>
    /// Converts atlas cell coordinates to UV space, so 0.2 gives five cells per UV unit. For
    /// example, (1.5, 4.5) * 0.2 = (0.3, 0.9), the centre of the cell in column 1, row 4.
    /// </summary>
    float tileSizeUV = 0.2f;

    void Start()
    {
        if (mesh == null)
        {
            mesh = new Mesh();
            filter.mesh = mesh;
            GenerateMeshVertices();
            GenerateMeshTriangles();
        }
    }

    /// <summary>
    /// Rebuilds vertices and then triangles every frame, so gear rotation, input dots and tile
    /// positions follow the puzzle's state. Nothing is rebuilt while the Renderer is disabled.
    /// </summary>
    void Update()
    {
        if (!GetComponent<Renderer>().enabled)
            return;
        GenerateMeshVertices();
        GenerateMeshTriangles();
    }

    /// <summary>
    /// Appends one quad of width 2 * halfThickness from start to end. The first two vertices lie on
    /// one side of the line and the last two on the other, which matches the triangle pattern in
    /// GenerateMeshTriangles. Example: start (0,0), end (1,0) gives normal (0,1) and vertices
    /// (0,h), (1,h), (0,-h), (1,-h). If start equals end, the normal is zero and the quad has no
    /// width.
    /// </summary>
    void AddLine(List<Vector3> quadVerts, List<Vector2> quadUVs, Vector2 start, Vector2 end, float halfThickness)
    {
        Vector3 startLong = new Vector3(start.x, start.y, 0);
        Vector3 diffLong = new Vector3(end.x - start.x, end.y - start.y, 0);
        Vector3 normalLong = new Vector3(start.y - end.y, end.x - start.x, 0).normalized;
        quadVerts.Add(startLong + normalLong * halfThickness);
        quadVerts.Add(startLong + diffLong + normalLong * halfThickness);
        quadVerts.Add(startLong - normalLong * halfThickness);
        quadVerts.Add(startLong + diffLong - normalLong * halfThickness);
        // All four UVs point at the same cell centre, so the quad samples one spot of the texture
        // and shows as a solid colour.
        quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
    }

    /// <summary>
    /// Approximates a disc with 12 quads, one for each 30-degree pair of the 24 wedges. Each quad
    /// holds the odd-angle rim point, its two even-angle neighbours and the centre. Under the
    /// (0,1,2) and (1,3,2) pattern, this gives a rim triangle plus a centre wedge. Example: i = 0
    /// uses 0 degrees, 15 degrees, 30 degrees and the centre.
    /// </summary>
    void AddPoint(List<Vector3> quadVerts, List<Vector2> quadUVs, Vector2 pt, float halfThickness)
    {
        Vector3 ptLong = new Vector3(pt.x, pt.y, 0);
        int NUM_WEDGES = 24;
        for (int i = 0; i < (NUM_WEDGES / 2); i++)
        {
            float angPrev = (2 * i) * Mathf.PI * 2 / NUM_WEDGES;
            float ang = (2 * i + 1) * Mathf.PI * 2 / NUM_WEDGES;
            float angNext = (2 * i + 2) * Mathf.PI * 2 / NUM_WEDGES;
            quadVerts.Add(ptLong + new Vector3(halfThickness * Mathf.Cos(ang), halfThickness * Mathf.Sin(ang), 0));
            quadVerts.Add(ptLong + new Vector3(halfThickness * Mathf.Cos(angPrev), halfThickness * Mathf.Sin(angPrev), 0));
            quadVerts.Add(ptLong + new Vector3(halfThickness * Mathf.Cos(angNext), halfThickness * Mathf.Sin(angNext), 0));
            quadVerts.Add(ptLong + new Vector3(0, 0, 0));
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
        }
    }

    /// <summary>
    /// Needs at least one step, since the last element is read. The last step's distance is set to
    /// 0 on a copy, so the caller's list is left unchanged and the turtle stops at the start of the
    /// final leg with its final heading (piA). From there, the original final distance gives the
    /// segment end piBm. Steps of 10 forward from piBm and 10 backward (angle PI) from piA give the
    /// far ends of a longer line. The long line is drawn thin (0.002) and the actual leg thicker
    /// (0.005) on top of it.
    /// </summary>
    void AddKleinSegment(List<Vector3> quadVerts, List<Vector2> quadUVs, List<PoincareMath.AngDist> steps)
    {
        float dist = steps[steps.Count - 1].dist;
        List<PoincareMath.AngDist> steps2 = new List<PoincareMath.AngDist>(steps);
        steps2[steps.Count - 1] = new PoincareMath.AngDist(steps[steps.Count - 1].ang, 0);
        PoincareMath.PosDir piA = PoincareMath.PoincareTurtle(steps2);
        PoincareMath.PosDir piBm = PoincareMath.PoincareStep(piA, new PoincareMath.AngDist(0, dist));
        PoincareMath.PosDir piBp = PoincareMath.PoincareStep(piBm, new PoincareMath.AngDist(0, 10.0f));
        PoincareMath.PosDir piMp = PoincareMath.PoincareStep(piA, new PoincareMath.AngDist(Mathf.PI, 10.0f));
        Vector2 kA = PoincareMath.PoincareToKlein(piA.pos);
        Vector2 kBm = PoincareMath.PoincareToKlein(piBm.pos);
        Vector2 kMp = PoincareMath.PoincareToKlein(piMp.pos);
        Vector2 kBp = PoincareMath.PoincareToKlein(piBp.pos);
        AddLine(quadVerts, quadUVs, kMp, kBp, 0.002f);
        AddLine(quadVerts, quadUVs, kA, kBm, 0.005f);
    }

    /// <summary>
    /// Builds a ring of 30 quads, each spanning PI/15 (12 degrees), starting at -PI/2. Each quad
    /// runs from a tooth radius out to gearRadiusBase 0.35. (i / 3) % 2 switches the tooth radius
    /// every three quads: i = 0..2 use 0.25, i = 3..5 use 0.15, and so on, giving five alternating
    /// pairs of bands around the ring. Every point is stepped from origin, so origin's heading
    /// rotates the whole gear.
    /// </summary>
    void AddKleinGear(List<Vector3> quadVerts, List<Vector2> quadUVs, PoincareMath.PosDir origin)
    {
        int numGearQuads = 3;
        float gearRadiusInner = 0.15f;
        float gearRadiusOuter = 0.25f;
        float gearRadiusBase = 0.35f;
        for (int i = 0; i < (10 * numGearQuads); i++)
        {
            float angQuadCurr = (i + 0    ) * Mathf.PI / 5 / numGearQuads - Mathf.PI/2;
            float angQuadNext = (i + 1) * Mathf.PI / 5 / numGearQuads - Mathf.PI/2;
            float gearRadiusCurr = gearRadiusInner;
            if ((i / numGearQuads) % 2 == 0) gearRadiusCurr = gearRadiusOuter;
            Vector2 availCoords = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(angQuadCurr, gearRadiusCurr)).pos);
            Vector2 availCoordsNext = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(angQuadNext, gearRadiusCurr)).pos);
            Vector2 basePosition = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(angQuadCurr, gearRadiusBase)).pos);
            Vector2 basePositionNext = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(angQuadNext, gearRadiusBase)).pos);
            quadVerts.Add(new Vector3(availCoords.x, availCoords.y, 0));
            quadVerts.Add(new Vector3(availCoordsNext.x, availCoordsNext.y, 0));
            quadVerts.Add(new Vector3(basePosition.x, basePosition.y, 0));
            quadVerts.Add(new Vector3(basePositionNext.x, basePositionNext.y, 0));
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
        }
    }

    void AddKleinDot(List<Vector3> quadVerts, List<Vector2> quadUVs, PoincareMath.PosDir origin, Vector2 offset)
    {
        // The offset length is clamped to 1 and scaled by 0.25 below, so the dot never moves more
        // than 0.25 from origin. Example: offset (3,4) has length 5, is clamped to 1, and steps
        // 0.25 in the direction Atan2(4,3). A zero offset steps distance 0 and leaves the dot at
        // origin.
        float dist = offset.magnitude;
        if (dist > 1.0f) dist = 1.0f;
        float angle = Mathf.Atan2(offset.y, offset.x);
        Vector2 pt = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(angle, dist * 0.25f)).pos;
        AddPoint(quadVerts, quadUVs, PoincareMath.PoincareToKlein(pt), 0.02f);
    }
    /// <summary>
    /// Outlines a square using corners at odd multiples of PI/4 from origin, at distances 0.35 and
    /// 0.40. The first three quads are the band between 3PI/4 and PI/4 and the two side bands. When
    /// not oriented, a fourth quad closes the -3PI/4 to -PI/4 side. When oriented, two quads are
    /// built instead, each stepped 0.20 from a side corner. That makes 16 vertices when not
    /// oriented and 20 when oriented, and the UVs below must match these counts exactly.
    /// </summary>
    void AddKleinFrame(List<Vector3> quadVerts, List<Vector2> quadUVs, PoincareMath.PosDir origin, int color, bool oriented)
    {
        PoincareMath.PosDir posTL = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(-3*Mathf.PI/4, 0.35f));
        PoincareMath.PosDir posTR = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(-1*Mathf.PI/4, 0.35f));
        PoincareMath.PosDir posDL = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(-3*Mathf.PI/4, 0.40f));
        PoincareMath.PosDir posDR = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(-1*Mathf.PI/4, 0.40f));
        Vector2 kDownL = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(3*Mathf.PI/4, 0.35f)).pos);
        Vector2 kDownR = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(1*Mathf.PI/4, 0.35f)).pos);
        Vector2 kUpL = PoincareMath.PoincareToKlein(posTL.pos);
        Vector2 kUpR = PoincareMath.PoincareToKlein(posTR.pos);
        Vector2 kUpLDown = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(3*Mathf.PI/4, 0.40f)).pos);
        Vector2 kUpRDown = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(1*Mathf.PI/4, 0.40f)).pos);
        Vector2 kDownLUp = PoincareMath.PoincareToKlein(posDL.pos);
        Vector2 kDownRUp = PoincareMath.PoincareToKlein(posDR.pos);
        quadVerts.Add(new Vector3(kUpLDown.x, kUpLDown.y, 0));
        quadVerts.Add(new Vector3(kUpRDown.x, kUpRDown.y, 0));
        quadVerts.Add(new Vector3(kDownL.x, kDownL.y, 0));
        quadVerts.Add(new Vector3(kDownR.x, kDownR.y, 0));
        quadVerts.Add(new Vector3(kUpLDown.x, kUpLDown.y, 0));
        quadVerts.Add(new Vector3(kDownL.x, kDownL.y, 0));
        quadVerts.Add(new Vector3(kDownLUp.x, kDownLUp.y, 0));
        quadVerts.Add(new Vector3(kUpL.x, kUpL.y, 0));
        quadVerts.Add(new Vector3(kDownR.x, kDownR.y, 0));
        quadVerts.Add(new Vector3(kUpRDown.x, kUpRDown.y, 0));
        quadVerts.Add(new Vector3(kUpR.x, kUpR.y, 0));
        quadVerts.Add(new Vector3(kDownRUp.x, kDownRUp.y, 0));
        if (oriented)
        {
            // These steps start from the corner PosDirs, not from origin, so they use each
            // corner's own heading after its step. The left pair turns 3PI/4 and the right pair
            // -3PI/4, so the two quads lean toward each other.
            Vector2 kOrientLU = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(posTL, new PoincareMath.AngDist(3*Mathf.PI/4, 0.20f)).pos);
            Vector2 kOrientLD = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(posDL, new PoincareMath.AngDist(3*Mathf.PI/4, 0.20f)).pos);
            Vector2 kOrientRU = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(posTR, new PoincareMath.AngDist(-3*Mathf.PI/4, 0.20f)).pos);
            Vector2 kOrientRD = PoincareMath.PoincareToKlein(PoincareMath.PoincareStep(posDR, new PoincareMath.AngDist(-3*Mathf.PI/4, 0.20f)).pos);
            quadVerts.Add(new Vector3(kUpL.x, kUpL.y, 0));
            quadVerts.Add(new Vector3(kOrientLU.x, kOrientLU.y, 0));
            quadVerts.Add(new Vector3(kDownLUp.x, kDownLUp.y, 0));
            quadVerts.Add(new Vector3(kOrientLD.x, kOrientLD.y, 0));
            quadVerts.Add(new Vector3(kOrientRU.x, kOrientRU.y, 0));
            quadVerts.Add(new Vector3(kUpR.x, kUpR.y, 0));
            quadVerts.Add(new Vector3(kOrientRD.x, kOrientRD.y, 0));
            quadVerts.Add(new Vector3(kDownRUp.x, kDownRUp.y, 0));
        }
        else
        {
            quadVerts.Add(new Vector3(kUpL.x, kUpL.y, 0));
            quadVerts.Add(new Vector3(kUpR.x, kUpR.y, 0));
            quadVerts.Add(new Vector3(kDownLUp.x, kDownLUp.y, 0));
            quadVerts.Add(new Vector3(kDownRUp.x, kDownRUp.y, 0));
        }
        // Picks the atlas cell for the colour. Colours 0..3 use column 1.5 and rows 3.5, 2.5, 1.5,
        // 0.5. Colours 4 and up move two columns right and restart the rows. Example: colour 5
        // gives colIdx -1 and sheetDelta 2, so the UV is (3.5, 2.5) * 0.2 = (0.7, 0.5). Every
        // frame vertex gets this cell centre, so the frame is a solid colour.
        float colIdx = -color;
        float sheetDelta = 0;
        if (color >= 4)
        {
            colIdx = colIdx + 4;
            sheetDelta = sheetDelta + 2;
        }
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        // These four extra UVs match the extra quad in the oriented branch (20 vertices against
        // 16), which keeps the UV and vertex arrays the same length.
        if (oriented)
        {

            quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        }
    }

    /// <summary>
    /// Splits a four-cornered tile (corners stepped 0.30 at odd multiples of PI/4) into a 2x2 grid
    /// of quads. Edge midpoints and the centre are plain averages of the Klein coordinates. Each of
    /// the four quads maps to one quarter of a single atlas cell, so the tile shows the whole cell
    /// image. All vertices sit at z = -0.001, while the other shapes sit at z = 0.
    /// </summary>
    void AddKleinTile(List<Vector3> quadVerts, List<Vector2> quadUVs, PoincareMath.PosDir origin, int color, bool oriented)
    {
        PoincareMath.PosDir posTRVert = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(3*Mathf.PI/4, 0.30f));
        PoincareMath.PosDir posDLVert = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(1*Mathf.PI/4, 0.30f));
        PoincareMath.PosDir posTLVert = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(-3*Mathf.PI/4, 0.30f));
        PoincareMath.PosDir posDRVert = PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(-1*Mathf.PI/4, 0.30f));
        Vector2 TRVert = PoincareMath.PoincareToKlein(posTRVert.pos);
        Vector2 DLVert = PoincareMath.PoincareToKlein(posDLVert.pos);
        Vector2 TLVert = PoincareMath.PoincareToKlein(posTLVert.pos);
        Vector2 DRVert = PoincareMath.PoincareToKlein(posDRVert.pos);
        // The names do not match the corner pairs they average, for example TRVertMD averages TR
        // and DL. What matters is the order in which they are appended below, which is paired with
        // the UV quarters.
        Vector2 TRVertMD = (TRVert + DLVert) / 2;
        Vector2 TLVertMD = (TRVert + TLVert) / 2;
        Vector2 DLVertMD = (DLVert + DRVert) / 2;
        Vector2 DRVertMD = (TLVert + DRVert) / 2;
        Vector2 TRVertMC = (TLVertMD + DLVertMD) / 2;
        quadVerts.Add(new Vector3(TRVert.x, TRVert.y, -0.001f));
        quadVerts.Add(new Vector3(TRVertMD.x, TRVertMD.y, -0.001f));
        quadVerts.Add(new Vector3(TLVertMD.x, TLVertMD.y, -0.001f));
        quadVerts.Add(new Vector3(TRVertMC.x, TRVertMC.y, -0.001f));
        quadVerts.Add(new Vector3(TRVertMD.x, TRVertMD.y, -0.001f));
        quadVerts.Add(new Vector3(DLVert.x,   DLVert.y, -0.001f));
        quadVerts.Add(new Vector3(TRVertMC.x, TRVertMC.y, -0.001f));
        quadVerts.Add(new Vector3(DLVertMD.x, DLVertMD.y, -0.001f));
        quadVerts.Add(new Vector3(TLVertMD.x, TLVertMD.y, -0.001f));
        quadVerts.Add(new Vector3(TRVertMC.x, TRVertMC.y, -0.001f));
        quadVerts.Add(new Vector3(TLVert.x,   TLVert.y, -0.001f));
        quadVerts.Add(new Vector3(DRVertMD.x, DRVertMD.y, -0.001f));
        quadVerts.Add(new Vector3(TRVertMC.x, TRVertMC.y, -0.001f));
        quadVerts.Add(new Vector3(DLVertMD.x, DLVertMD.y, -0.001f));
        quadVerts.Add(new Vector3(DRVertMD.x, DRVertMD.y, -0.001f));
        quadVerts.Add(new Vector3(DRVert.x,   DRVert.y, -0.001f));
        float colIdx = -color;
        float sheetDelta = 0;
        if (color >= 4)
        {
            colIdx = colIdx + 4;
            sheetDelta = sheetDelta + 2;
        }
        // An oriented tile takes the cell one column to the left of the unoriented one. Example:
        // colour 0 oriented gives sheetDelta -1, so UVs span u 0..0.2 and v 0.6..0.8.
        if (oriented) sheetDelta--;
        // The UVs are listed in the same quad order as the vertices above: the (1.0-1.5, 3.0-3.5)
        // quarter goes with the TRVert quad, and so on. Reordering either list without the other
        // scrambles the tile image.
        quadUVs.Add(new Vector2(1.0f + sheetDelta, 3.0f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.0f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.0f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.0f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(2.0f + sheetDelta, 3.0f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(2.0f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.0f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.0f + sheetDelta, 4.0f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 4.0f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(2.0f + sheetDelta, 3.5f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(1.5f + sheetDelta, 4.0f + colIdx) * tileSizeUV);
        quadUVs.Add(new Vector2(2.0f + sheetDelta, 4.0f + colIdx) * tileSizeUV);
    }

    /// <summary>
    /// Finds a tile's PosDir recursively from its wheel index i and a possibly fractional slot.
    /// Slots beyond +/-20 are shifted once by 20. Slot 0 is one radDist step up (i == 0) or down
    /// from the start. A positive slot recurses to ceil(slots)-1 and steps forward at PI/2 by 2 *
    /// radDist times the remainder. Example: 2.5 recurses to 2, which recurses to 1 and then 0,
    /// each adding a full 2 * radDist step, and 2.5 then adds 2 * radDist * 0.5.
    /// </summary>
    PoincareMath.PosDir GetTilePosDirInner(int i, float slots, int emergencyStop = 0)
    {
        if (slots > 20)
            slots -= 20;
        if (slots < -20)
            slots += 20;
        // Caps recursion at 100 levels. Beyond that it logs an error and returns a
        // default-constructed PosDir.
        if (emergencyStop > 100) {
            Debug.LogError("endless recursion!");
            return new PoincareMath.PosDir();
        }
        // Same value as radAMainReference in GenerateMeshVertices.
        float radDist = 0.530638f;
        if (slots == 0)
        {
            if (i == 0)
                return PoincareMath.PoincareTurtle(new List<PoincareMath.AngDist>() {
                    new PoincareMath.AngDist(Mathf.PI/2, radDist),
                });
            return PoincareMath.PoincareTurtle(new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(-Mathf.PI/2, radDist),
            });
        }
        if (slots > 0)
        {
            float slotsBase = Mathf.Ceil(slots) - 1;
            return PoincareMath.PoincareStep(
                GetTilePosDirInner(i, slotsBase, emergencyStop + 1),
                new PoincareMath.AngDist(
                    Mathf.PI/2,
                    radDist * 2 * (slots - slotsBase)
                )
            );
        }
        // A negative slot recurses toward zero through floor(slots)+1, steps backward (angle PI)
        // by 2 * radDist times the gap, then turns PI/2 without moving. Example: -1.5 recurses to
        // -1, which recurses to 0. Each of these levels adds a backward step and a quarter turn.
        float slotsTarget = Mathf.Floor(slots) + 1;
        return PoincareMath.PoincareStep(
            PoincareMath.PoincareStep(
                GetTilePosDirInner(i, slotsTarget, emergencyStop + 1),
                new PoincareMath.AngDist(
                    Mathf.PI,
                    radDist * 2 * (slotsTarget - slots)
                )
            ),
            new PoincareMath.AngDist(
                Mathf.PI/2,
                0
            )
        );
    }

    /// <summary>
    /// Applies the same +/-20 shift, gets the position from GetTilePosDirInner, then turns in place
    /// by -angDiffSteps * PI/2. Examples: slot 2.5 gives angDiffSteps 2, a turn of -PI. Slot 1
    /// gives 0, no turn. Slot 0 gives ceil 0 - 1 = -1, minus 1 for slots &lt;= 0, plus 1 back
    /// because it is whole, so -1 and a turn of +PI/2. Slot -0.5 gives -2, a turn of +PI.
    /// </summary>
    PoincareMath.PosDir GetTilePosDir(int i, float slots)
    {
        if (slots > 20)
            slots -= 20;
        if (slots < -20)
            slots += 20;
        PoincareMath.PosDir origin = GetTilePosDirInner(i, slots);
        float angDiffSteps = Mathf.Ceil(slots) - 1.0f;
        if (slots <= 0.0f)
        {
            angDiffSteps--;
            if (Mathf.Ceil(slots) == Mathf.Floor(slots))
                angDiffSteps++;
        }
        return PoincareMath.PoincareStep(origin, new PoincareMath.AngDist(-angDiffSteps * Mathf.PI/2, 0));
    }

    /// <summary>
    /// Collects every shape in a fixed order: ring, segments, gears, dots, tiles, frames. It then
    /// replaces the mesh's vertices and UVs. Triangles are rebuilt separately in
    /// GenerateMeshTriangles.
    /// </summary>
    void GenerateMeshVertices()
    {
        List<Vector3> quadVerts = new List<Vector3>();
        List<Vector2> quadUVs = new List<Vector2>();

        // The ring is 96 quads of 3.75 degrees each, running from radius 0.99 to 1.01.
        int numCircleSegments = 96;
        float circleThickness = 0.01f;
        for (int i = 0; i < numCircleSegments; i++)
        {
            float angQuadCurr = (i + 0    ) * Mathf.PI * 2 / numCircleSegments;
            float angQuadNext = (i + 1) * Mathf.PI * 2 / numCircleSegments;
            quadVerts.Add(new Vector3((1 - circleThickness) * Mathf.Cos(angQuadCurr), (1 - circleThickness) * Mathf.Sin(angQuadCurr), 0));
            quadVerts.Add(new Vector3((1 - circleThickness) * Mathf.Cos(angQuadNext), (1 - circleThickness) * Mathf.Sin(angQuadNext), 0));
            quadVerts.Add(new Vector3((1 + circleThickness) * Mathf.Cos(angQuadCurr), (1 + circleThickness) * Mathf.Sin(angQuadCurr), 0));
            quadVerts.Add(new Vector3((1 + circleThickness) * Mathf.Cos(angQuadNext), (1 + circleThickness) * Mathf.Sin(angQuadNext), 0));
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
            quadUVs.Add(new Vector2(1.5f, 4.5f) * tileSizeUV);
        }

        float radAMainReference = 0.530638f;
        // Distance from the start point to each gear centre. The first gear is reached at angle PI
        // and the second at angle 0.
        float radAMainDelta = 0.62687f;

        // Each list is a turtle path from the start point, and only its last leg is drawn thick
        // (see AddKleinSegment). The first steps go up or down by radAMainReference, and the later
        // steps have length 2 * radAMainReference.
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(Mathf.PI, 2*radAMainReference),
            }
        );
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(-Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(Mathf.PI/2, 2*radAMainReference),
            }
        );
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(-Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(-Mathf.PI/2, 2*radAMainReference),
            }
        );
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(-Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(Mathf.PI/2, 2*radAMainReference),
                new PoincareMath.AngDist(Mathf.PI/2, 2*radAMainReference),
            }
        );
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(-Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(-Mathf.PI/2, 2*radAMainReference),
                new PoincareMath.AngDist(-Mathf.PI/2, 2*radAMainReference),
            }
        );
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(Mathf.PI/2, 2*radAMainReference),
            }
        );
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(-Mathf.PI/2, 2*radAMainReference),
            }
        );
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(Mathf.PI/2, 2*radAMainReference),
                new PoincareMath.AngDist(Mathf.PI/2, 2*radAMainReference),
            }
        );
        AddKleinSegment(
            quadVerts, quadUVs,
            new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(Mathf.PI/2, radAMainReference),
                new PoincareMath.AngDist(-Mathf.PI/2, 2*radAMainReference),
                new PoincareMath.AngDist(-Mathf.PI/2, 2*radAMainReference),
            }
        );
        // Gears
        KleinPuzzle controller = GetComponent<KleinPuzzle>();
        // The puzzle's current angle for each wheel is applied as a zero-distance turn, which
        // rotates the gear in place: wheel 0 for the gear at PI and wheel 1 for the gear at 0.
        // GetComponent returns null if there is no KleinPuzzle, and these calls would then throw.
        AddKleinGear(
            quadVerts, quadUVs,
            PoincareMath.PoincareTurtle(new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(Mathf.PI, radAMainDelta),
                new PoincareMath.AngDist(controller.GetAngleRotated(0), 0)
            })
        );
        AddKleinGear(
            quadVerts, quadUVs,
            PoincareMath.PoincareTurtle(new List<PoincareMath.AngDist>() {
                new PoincareMath.AngDist(0, radAMainDelta),
                new PoincareMath.AngDist(controller.GetAngleRotated(1), 0)
            })
        );
        // Dots are drawn only when the puzzle reports it is controllable. The left gear's dot
        // follows Horizontal/Vertical input and the right gear's dot follows Yaw/Pitch. The left
        // origin carries an extra PI turn, which reverses its heading before the offset angle is
        // applied.
        if (controller.GetControllable())
        {
            AddKleinDot(
                quadVerts, quadUVs,
                PoincareMath.PoincareTurtle(new List<PoincareMath.AngDist>() {
                    new PoincareMath.AngDist(Mathf.PI, radAMainDelta),
                    new PoincareMath.AngDist(Mathf.PI, 0)
                }),
                new Vector2(InputSystem.GetControl("Horizontal", false), InputSystem.GetControl("Vertical", false))
            );
            AddKleinDot(
                quadVerts, quadUVs,
                PoincareMath.PoincareTurtle(new List<PoincareMath.AngDist>() {
                    new PoincareMath.AngDist(0, radAMainDelta),
                }),
                new Vector2(InputSystem.GetControl("Yaw", false), InputSystem.GetControl("Pitch", false))
            );
        }

        foreach (KleinPuzzle.TileData td in controller.GetTiles())
        {
            KleinPuzzle.TileData tdCopy = td;
            // Each tile is placed by its wheel and slot through GetTilePosDir. Its colour and
            // oriented flag pick the atlas cell.
            AddKleinTile(quadVerts, quadUVs, GetTilePosDir(tdCopy.ws.wheel, tdCopy.ws.slot), tdCopy.color, tdCopy.oriented);
        }
        // Frames are appended after tiles, so their quads come later in the index list.
        foreach (KleinPuzzle.TileData td in controller.GetFrames())
        {
            KleinPuzzle.TileData tdCopy = td;
            AddKleinFrame(quadVerts, quadUVs, GetTilePosDir(tdCopy.ws.wheel, tdCopy.ws.slot), tdCopy.color, tdCopy.oriented);
        }

        // The division is exact because every shape above appends vertices in groups of four.
        numQuads = quadVerts.Count / 4;
        // Clear removes the old triangles before the vertex array changes. Without it, the old
        // indices could point past a shorter new vertex array, which Unity rejects when vertices
        // are assigned.
        mesh.Clear();
        mesh.vertices = quadVerts.ToArray();
        mesh.uv = quadUVs.ToArray();
    }

    /// <summary>
    /// Builds two triangles per quad, (0,1,2) and (1,3,2). So each shape must list one edge's two
    /// vertices first and the opposite edge's two second, in matching order. RecalculateBounds runs
    /// after the triangles are set, so the bounds cover the rebuilt shapes.
    /// </summary>
    void GenerateMeshTriangles()
    {
        List<int> quadTris = new List<int>();
        for (int i = 0; i < numQuads; i++)
        {
            quadTris.Add(4 * i + 0);
            quadTris.Add(4 * i + 1);
            quadTris.Add(4 * i + 2);

            quadTris.Add(4 * i + 1);
            quadTris.Add(4 * i + 3);
            quadTris.Add(4 * i + 2);
        }
        mesh.triangles = quadTris.ToArray();
        mesh.RecalculateBounds();
    }
}
