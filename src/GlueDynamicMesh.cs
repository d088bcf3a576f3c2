/*
 * Builds a glue mesh by marching cubes over a scalar field formed by summing a lens-shaped blob
 * for each dish. Start lays a grid of blocks around each dish. Each block is split into
 * blockResolution³ cubes, and the eight corner field values of a cube select a triangle list from
 * triangleTable. GenerateMesh rebuilds the whole mesh every frame from the current dishes and
 * permanently drops blocks that produced no triangles. Vertices sit on cube edges at the point
 * where the field, interpolated linearly, crosses zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlueDynamicMesh : MonoBehaviour
{
    public MeshFilter glueFilter;
    Mesh glueMesh;
    public float blockWidth = 0.5f;
    public int blockResolution = 3;
    float cubeSize;

    List<Vector3> blocks;

    /// <summary>
    /// Edge n joins corners edgeVA[n] and edgeVB[n]. A corner index holds x in bit 0, y in bit 1
    /// and z in bit 2, matching the order of fs and the cubeConfig bits; edges 0-3 ring the z=0
    /// face, 4-7 the z=1 face, and 8-11 join the two.
    /// </summary>
    int[] edgeVA = { 0, 1, 3, 2, 4, 5, 7, 6, 0, 1, 3, 2 };
    int[] edgeVB = { 1, 3, 2, 0, 5, 7, 6, 4, 4, 5, 7, 6 };
    /// <summary>
    /// Indexed by the 8-bit cube configuration; each entry is a run of characters, three per
    /// triangle, and each character minus '0' is an edge index into edgeVA/edgeVB. An empty entry
    /// adds no triangles.
    /// </summary>
    string[] triangleTable = { "", "038", "091", "381189", "2;3", "80;;02", "32;109", ";12;91;89", "1:2", "03821:", ":29920", "8238:289:", ";3::31", ":01:80:;8", "9309;39:;", "89;;9:", "487", "743340", "487091", "149174137", "874;32", "4;742;402", "091874;32", "74;;42249291", "48721:", "743340:21", ":29920748", ":23:343749:4", "1:33:;487", ":;1;741;4140", "7489309;39:;", "74;49;9:;", "945",
        "945803", "450051", "584538513", "945;32", "2;00;8594", "450051;32", "51412;41;4;8", "1:2594", "94503821:", "25:245204", ":25524423438", ";3::31459", "459:01:80:;8", ";30;05045:;5", "4585:8:;8", "879975", "390359375", "708710751", "753351", "5977982;3", "2;7279759029", "2;3708710751", "2;1;71751", "87997521:", ":21390359375", "7585:2852820", ":25235375", "875859;3:31:", "5;7:;5190", ";5:75;830", "5;7:;5", "67;",
        "7;6380", "67;091", "91881367;", "327726", "078067026", "672273910", "678681891261", ";67:21", "380;67:21", "09229:7;6", "67;8238:289:", "7:671:731", "80770660161:", "73630963969:", "67:78:89:", ";68864", "63;603640", ";68864109", "1393;6936964", "283248264", "406602", "910283248264", "914124264", "48668;1:2", "1:263;603640", ";64;48:29209", ":4964:;23", "48343:31:64:", "1:0:60640", "4:69:4083", "4:69:4", "67;459", "4597;6380", "105504;67", ";67584538513",
        "327726945", "594078067026", "326367105045", "612516478", ":2167;459", "038459;67:21", "7;625:245204", "8475:63;2", "9457:671:731", ":65784190", "43073465:", ":65847", "9659;698;", ";63360065059", ";65;505108;0", ";63653513", "985832582526", "596906026", "165261308", "165261", "21:9659;698;", "9013;25:6", ";0820;:65", "3;25:6", "1839815:6", "65:019", "8305:6", "65:", ":56", "0386:5", ":56910",
        "3811896:5", "2;36:5", "80;;0256:", "1092;36:5", "56:;12;91;89", "561162", "561162803", "695609620", "625238528589", "36;356315", "801816156;86", ";36635530509", "5696;9;89", "56:748", "034437:56", "56:487091", "6:5149174137", "7486:52;3", ":564;742;402", "4876:532;109", "12:;76954", "216615874", "037074216156", "874695609620", "723627549", "48736;356315", "50140576;", "9546;7083",
        ";76954", "6:44:9", "6:44:9380", "0:106:046", "6:1618138468", "94::4632;", "2;82806:4:94", ";320:106:046", "684;862:1", "419421462", "380419421462", "624420", "382842462", "4696;3963931", "86;468901", ";36306046", "86;468", ":76:87:98", "37076:07:0:9", "6:77:88:1810", "6:7:17137", "32;:76:87:98", "290:926;7", "08376;12:", "76;12:", "219297987627", "276372019", "870760620", "723627", "819318;76",
        ";76190", "6;7083", ";76", "7;55;:", ":5;;57038", "7;55;:091", "7;:7:5381891", "52:532573", "57:780:70:02", "09152:532573", "978579:12", "1;217;157", "8031;217;157", "7;2729209579", "7958973;2", "317715", "807017157", "093953573", "978579", "8548:58;:", "03;0;5;:5405", "1098548:58;:", ":3;13:954", "32882442:4:5", ":52542402", "549830:12", "2:1495", "8;4;214;1415", "05415023;", "0;28;0495",
        "54923;", "485835315", "054150", "549308", "549", ";47;94;:9", "038;47;94;:9", ";:7:107:0704", "3:1;:3784", "32:3:4:94734", "92:029847", "34704312:", "784:12", "7;44;99;2921", "19047823;", "7;4;24204", "47823;", "941471731", "784190", "347043", "784", ";:88:9", "0393;9;:9", "10:08:8;:", ":3;13:", "3282:8:98", "92:029", "830:12", "2:1", "21;19;98;", ";23901", ";0820;", "3;2", "183981", "190", "830", "" };

    [System.Serializable]
    public struct GlueDish
    {
        public Vector3 position;
        public Vector3 normal;
        public float radius;
    }
    public List<GlueDish> dishes;

    public void AddBlocksForDish(GlueDish dish)
    {
        // Snaps the dish centre down to the block grid; a block is stored by its lower corner.
        float bX = blockWidth * Mathf.Floor(dish.position.x / blockWidth);
        float bY = blockWidth * Mathf.Floor(dish.position.y / blockWidth);
        float bZ = blockWidth * Mathf.Floor(dish.position.z / blockWidth);

        // Adds a (2*blockRadius+1)³ cube of blocks; with radius 0.6 and width 0.5, blockRadius is
        // 2, giving 125 candidates.
        int blockRadius = Mathf.CeilToInt(dish.radius / blockWidth);
        for (int i = -blockRadius; i <= blockRadius; i++)
        {
            for (int j = -blockRadius; j <= blockRadius; j++)
            {
                for (int k = -blockRadius; k <= blockRadius; k++)
                {
                    Vector3 newBlock = new Vector3(bX + i * blockWidth, bY + j * blockWidth, bZ + k * blockWidth);
                    // Keeps overlapping dishes from adding the same grid position twice; the check
                    // is a linear scan of the list.
                    if (!blocks.Contains(newBlock))
                    {
                        blocks.Add(newBlock);
                    }
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        blocks = new List<Vector3>();

        foreach (GlueDish dish in dishes)
        {
            AddBlocksForDish(dish);
        }

        foreach (var x in blocks)
        {
            Debug.Log(x);
        }

        // A block spans blockWidth and is cut into blockResolution cubes per axis, e.g. 0.5/3 ≈
        // 0.167.
        cubeSize = blockWidth / blockResolution;

        if (glueMesh == null)
        {
            glueMesh = new Mesh();
            glueFilter.mesh = glueMesh;

            GenerateMesh();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed each frame so edits to blockWidth or blockResolution change the cube size;
        // block positions stay as laid out in Start.
        cubeSize = blockWidth / blockResolution;
        GenerateMesh();
    }

    float SphereSDF(Vector3 relativePos, float radius, float hardness)
    {
        // Smooth falloff 1/(1+(d²/r²)^hardness): 1 at the centre and 0.5 at d = r; with hardness 2
        // it is about 0.059 at d = 2r.
        return 1f / (1f + Mathf.Pow(relativePos.sqrMagnitude / radius / radius, hardness));
    }

    float DishSDF(Vector3 relativePos, Vector3 nor, float radius, float hardness)
    {
        // The minimum of two spheres offset ±0.7r along the normal keeps only their overlap, a
        // lens lying across the normal.
        return Mathf.Min(SphereSDF(relativePos + radius * nor * 0.7f, radius, hardness), SphereSDF(relativePos - radius * nor * 0.7f, radius, hardness));
    }

    float ComputeTotalSDF(Vector3 worldPos)
    {
        float val = 0f;

        foreach (GlueDish dish in dishes)
        {
            // Contributions are summed, so nearby dishes blend into one another.
            val += DishSDF(worldPos - dish.position, dish.normal, dish.radius, 2f);
        }

        return val;
    }

    float GetSDF(Vector3 worldPos)
    {
        // Rescales the field so that a total of 0.5 becomes the surface: positive inside, negative
        // outside.
        return ComputeTotalSDF(worldPos) * 2f - 1f;
    }

    void GenerateMesh()
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();

        // Walks blocks backwards so RemoveAt below cannot shift blocks that have not yet been
        // visited.
        for (int blockIndex = blocks.Count - 1; blockIndex >= 0; blockIndex--)
        {
            Vector3 startPos = blocks[blockIndex];

            bool atLeastOneVertex = false;

            for (int i = 0; i < blockResolution; i++)
            {
                for (int j = 0; j < blockResolution; j++)
                {
                    for (int k = 0; k < blockResolution; k++)
                    {
                        // Vertices are shared only within one cube: vertexIndices is local to the
                        // cube and is offset from the vertex count at the cube's start.
                        int vertOffset = vertices.Count;

                        float fx = startPos.x + i * cubeSize;
                        float fy = startPos.y + j * cubeSize;
                        float fz = startPos.z + k * cubeSize;

                        float f000 = GetSDF(new Vector3(fx, fy, fz));
                        float f100 = GetSDF(new Vector3(fx + cubeSize, fy, fz));
                        float f010 = GetSDF(new Vector3(fx, fy + cubeSize, fz));
                        float f110 = GetSDF(new Vector3(fx + cubeSize, fy + cubeSize, fz));
                        float f001 = GetSDF(new Vector3(fx, fy, fz + cubeSize));
                        float f101 = GetSDF(new Vector3(fx + cubeSize, fy, fz + cubeSize));
                        float f011 = GetSDF(new Vector3(fx, fy + cubeSize, fz + cubeSize));
                        float f111 = GetSDF(new Vector3(fx + cubeSize, fy + cubeSize, fz + cubeSize));

                        float[] fs = { f000, f100, f010, f110, f001, f101, f011, f111 };

                        // Bit n is set when corner n is inside (field > 0), giving 0-255; e.g.
                        // only f000 and f111 inside gives 1 + 128 = 129.
                        int cubeConfig = 0;
                        cubeConfig += f000 > 0 ? 1 : 0;
                        cubeConfig += f100 > 0 ? 2 : 0;
                        cubeConfig += f010 > 0 ? 4 : 0;
                        cubeConfig += f110 > 0 ? 8 : 0;

                        cubeConfig += f001 > 0 ? 16 : 0;
                        cubeConfig += f101 > 0 ? 32 : 0;
                        cubeConfig += f011 > 0 ? 64 : 0;
                        cubeConfig += f111 > 0 ? 128 : 0;

                        string triConfig = triangleTable[cubeConfig];

                        int[] vertexIndices = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
                        int uniqueVertices = 0;

                        for (int l = 0; l < triConfig.Length / 3; l++)
                        {
                            for (int m = 0; m < 3; m++)
                            {
                                atLeastOneVertex = true;

                                int edge = System.Convert.ToInt32(triConfig[l * 3 + m]) - System.Convert.ToChar('0');

                                if (vertexIndices[edge] < 0)
                                {
                                    vertexIndices[edge] = uniqueVertices;
                                    uniqueVertices++;

                                    int edgeVA2 = edgeVA[edge];
                                    int edgeVB2 = edgeVB[edge];

                                    Vector3 posA = new Vector3(fx + cubeSize * (edgeVA2 & 1), fy + cubeSize * ((edgeVA2 & 2) >> 1), fz + cubeSize * ((edgeVA2 & 4) >> 2));
                                    Vector3 posB = new Vector3(fx + cubeSize * (edgeVB2 & 1), fy + cubeSize * ((edgeVB2 & 2) >> 1), fz + cubeSize * ((edgeVB2 & 4) >> 2));

                                    float valA = fs[edgeVA2];
                                    float valB = fs[edgeVB2];

                                    // Places the vertex where the linear blend of the two corner
                                    // values reaches zero; with valA 0.2 and valB -0.6 the factor
                                    // is 0.2/0.8 = 0.25, a quarter of the way from A.
                                    vertices.Add(Vector3.Lerp(posA, posB, valA / (valA - valB)));
                                }

                                triangles.Add(vertOffset + vertexIndices[edge]);
                            }
                        }
                    }
                }
            }

            if (!atLeastOneVertex)
            {
                // A block with no triangles this frame is dropped for good, so glue that later
                // spreads into it is not meshed there.
                blocks.RemoveAt(blockIndex);
            }
        }

        Vector3[] verticesArray = vertices.ToArray();
        int[] trianglesArray = triangles.ToArray();

        // Clears first so that assigning fewer vertices than the old triangles referenced is
        // accepted.
        glueMesh.Clear();
        glueMesh.vertices = verticesArray;
        glueMesh.triangles = trianglesArray;

        glueMesh.RecalculateBounds();
    }
}
