/*
 * Mirrors native structures for a 3D bending program and converts between managed arrays and the
 * pointer-plus-count blocks that cross the interop boundary. Each "Data" struct carries an IntPtr
 * to a contiguous native array and its element count. The paired methods walk that array by adding
 * i times Marshal.SizeOf of the element type to the base pointer. The StructToIntPtr methods
 * allocate native memory with AllocHGlobal and copy elements in, and the IntPtrToStruct methods
 * copy elements back out into managed arrays. Tool stations exist in an inline-array shape and a
 * pointer shape, and the tool converters translate between the two. After reading workpiece or
 * tool data, the readers call a release method on Program3DMethods only once every value has been
 * copied out.
 */
using static Ixdelia.E300T.Infrastructure.Models.Program3DStruct;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ixdelia.E300T.Infrastructure.StaticMethods;
using System.Linq;

namespace Ixdelia.E300T.Infrastructure.Models {
    /// <summary>
    /// Holds no instance state; it only groups the interop structs and static converters, and the
    /// using static above lets the nested types be named unqualified.
    /// </summary>
    public class Program3DStruct {
        /// <summary>
        /// 工件数据，折弯顺序
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct BendSquenceRecord {
            public int bendSide;
            public float bendAngle;
            public float expandLength;
            public float flangeLength;
            public float outSideLabelLength;
            public float flangeWidth;
            public float radius;
            public int bendType; //折弯类型（1-肥边 2-修边 3-折弯）
        }
        /// <summary>
        /// Native-facing form: bendSquenceRecord points to BendSquenceRecordSize consecutive
        /// BendSquenceRecord values, while the base-plane dimensions travel inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct BendSquenceRecordData {
            public IntPtr bendSquenceRecord;
            public int BendSquenceRecordSize;
            public float basePlaneLength;
            public float basePlaneWidth;
            public float basePlaneThickness;
        }
        /// <summary>
        /// Managed counterpart of BendSquenceRecordData, with the records held in an array instead
        /// of behind a pointer; the converters below build and read it field by field.
        /// </summary>
        public struct BendSquenceRecordDataArray {
            public BendSquenceRecord[] bendSquenceRecordInfo;

            public float basePlaneLength;
            public float basePlaneWidth;
            public float basePlaneThickness;
        }
        /// <summary>
        /// 上下模信息
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PunchConfig {
            /// <summary>
            /// LPStr marshals the name as a pointer to a null-terminated ANSI string, not as inline
            /// characters.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string s_name;
            public float s_pos;
            public float s_length;
            /// <summary>
            /// ByValArray with SizeConst 1 places exactly one float inline in the native struct;
            /// segmentSize is what ToolStructToIntPtr uses as the count of entries to copy from the
            /// managed array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public float[] s_segments;
            public int segmentSize;
        }
        /// <summary>
        /// Same field order and marshaling as PunchConfig, so both have identical native layouts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DieConfig {
            [MarshalAs(UnmanagedType.LPStr)]
            public string s_name;
            public float s_pos;
            public float s_length;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public float[] s_segments;
            public int segmentSize;
        }
        /// <summary>
        /// Pointer form of PunchConfig: s_segments is an IntPtr to a separate buffer of segmentSize
        /// floats instead of the single inline float.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PunchConfig_3D {
            [MarshalAs(UnmanagedType.LPStr)]
            public string s_name;
            public float s_pos;
            public float s_length;
            public IntPtr s_segments;
            public int segmentSize;
        }
        /// <summary>
        /// Same layout as PunchConfig_3D, used for the die side of a station.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DieConfig_3D {
            [MarshalAs(UnmanagedType.LPStr)]
            public string s_name;
            public float s_pos;
            public float s_length;
            public IntPtr s_segments;
            public int segmentSize;
        }
        /// <summary>
        /// 台位信息
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ToolStation {
            public PunchConfig punchConfig;
            public DieConfig dieConfig;
            public int toolStationID;
        }
        /// <summary>
        /// Element type of the native array behind ToolData.toolStation; both configs are embedded
        /// inline, so each element's size includes both of them plus the ID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ToolStation_3D {
            public PunchConfig_3D punchConfig;
            public DieConfig_3D dieConfig;
            public int toolStationID; //台位ID
        }
        /// <summary>
        /// Pointer-plus-count block for stations; as a C# struct without a layout attribute it
        /// still gets sequential layout.
        /// </summary>
        public struct ToolData {
            public IntPtr toolStation;
            public int toolStationInfoSize;
        }
        /// <summary>
        /// 试样信息
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct StepInfo {
            /// <summary>
            /// Twenty-seven 4-byte scalars (108 bytes) plus two inline arrays of 16 floats (128
            /// bytes) give 236 bytes per step, the stride both step converters use.
            /// </summary>
            public int s_id;
            public float s_angle; //角度
            public float s_width; //宽度
            public float s_depth; //深度
            public float s_x1_advised; //上模建议X轴位置
            public float s_x2_advised; //下模建议X轴位置
            public float s_z1_advised; //上模建议Z轴位置
            public float s_z2_advised; //下模建议Z轴位置
            public float s_r1_advised; //上模建议R轴位置
            public float s_r2_advised; //下模建议R轴位置
            public float s_x1; //上模X轴位置
            public float s_x2; //下模X轴位置
            public float s_z1; //上模Z轴位置
            public float s_z2; //下模Z轴位置
            public float s_r1; //上模R轴位置
            public float s_r2; //下模R轴位置
            public float s_udp; //上死点位置（Y轴位置）
            public float s_yield1; //上模折弯段屈服系数
            public float s_yield2; //下模折弯段屈服系数
            public float s_zpos; //后挡指位置（Z轴位置）
            public int s_id_tool; //台位ID
            public int s_inverted; //上下互换（0-正向 1-逆向）
            public int s_continuous; //连续折弯（0-关闭 1-开启）
            public int s_stage; //折弯阶段（1-斜度校核 2-弯上翼 3-弯下翼 4-同时弯上下翼 5-完成）
            public float s_relativeR; //修正机内外角系数（代替原来的s_k和s_angle一起的作用）
            public int s_error; //折弯解的错误类型（0-无解 1-超出最大折弯位置r 2-超出最小折弯位置r 3-站台区超出最大折弯位置r
                                //4-站台区超出最小折弯位置r 5-碰压料板 6-与另一个模冲突 7-超出最大折弯位置z 8-超出最小折弯位置z
                                //9-上模角度超出机床下法兰的最大角度 10-计算角度值不应等于机床最大开口角度 11-工具上模角度超出机床
                                //12-工具上模角度需要大于机床最小角度）
            public int s_error_type;

            /// <summary>
            /// SizeConst 16 embeds exactly 16 floats in the native struct, so both arrays count
            /// toward the 236-byte stride.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public float[] transBend;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public float[] transFlatten;
        }
        /// <summary>
        /// Pointer-plus-count block for steps, filled by StepStructToIntPtr and read by
        /// StepIntPtrToStruct.
        /// </summary>
        public struct StepInfoData {
            public IntPtr stepInfo;
            public int stepInfoSize;
        }
        /// <summary>
        /// 模架配置
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MachineParam {
            public float s_machineWidth;
            public float s_frameHeight;
            public float s_frameWidth;
            public float s_frameThickness;

            public float s_throatHeight;
            public float s_throatWidth;
            public float s_throatPosition;
            /// <summary>
            /// Colour strings cross as ANSI string pointers, like the tool names.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string s_machineColor;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SliderParam {
            public float s_sliderWidth;
            public float s_sliderHeight;
            public float s_sliderThickness;
            [MarshalAs(UnmanagedType.LPStr)]
            public string s_sliderColor;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct StagingParam {
            public float s_workbenchWidth; //工作台宽度，默认为3000
            public float s_workbenchHeight; //工作台高度（离地面的高度），默认900
            public float s_workbenchThickness; //工作台厚度，默认50
            [MarshalAs(UnmanagedType.LPStr)]
            public string s_workbenchColor;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct FingerParam {
            public float s_backgaugeHeight1; //手指1高度，默认150
            public float s_backgaugeHeight2; //手指2高度，默认150
            public float s_backgaugeLength1; //手指1长度，默认130
            public float s_backgaugeLength2; //手指2长度，默认130
            public float s_backguageWidth; //手指的宽度，默认35
            [MarshalAs(UnmanagedType.LPStr)]
            public string s_backguageColor;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PunchAdapter {
            public float adapterWidth; //宽度
            public float adapterHeight; //高度
            public float clampWidth; //夹钳宽度
            public float clampHeight; //夹钳高度
            public float clampPosition; //夹钳位置
            public float thickness; //厚度
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DieAdapter {
            public float adapterWidth; //固定块宽度
            public float adapterHeight; //固定块高度

            public float leftWidth; //左侧长度
            public float openWidth; //下模开口宽度
            public float openHeight; //下模开口深度

            public float thickness; //底座厚度
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct BasePlaneParas {
            [MarshalAs(UnmanagedType.LPStr)]
            public string name;
            public float width; //宽度
            public float length; //长度
            public float thickness; //厚度
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MotionLimits {
            public float s_maxX;
            public float s_minX;
            public float s_maxZ;
            public float s_minZ;
            public float s_edgeDistance;
            public float s_minDistanceZ;
            public float s_maxR;
            public float s_minR;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MotionSpeed {
            public float s_speedFastDown;
            public float s_speedProcess;
            public float s_speedReturn;
            public float s_speedDecomp;
            public float s_speedX;
            public float s_speedZ;
            public float s_speedR;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct TechnologicalParas {
            public float s_dwellTime;
            public float s_decompression;
            public float s_stepChangeDelay;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct Simulation {
            /// <summary>
            /// Holds three pointers rather than inline structs, so whatever they address must live
            /// in native memory for as long as they are read.
            /// </summary>
            public IntPtr s_motionSpeed;
            public IntPtr s_motionLimit;
            public IntPtr s_technologicalParas;
        }


        /// <summary>
        /// Reads BendSquenceRecordSize records at a 32-byte stride: with size 3 they come from
        /// offsets 0, 32 and 64. A size of 0 yields an empty array and no reads, and the pointer
        /// must address at least that many records.
        /// </summary>
        public static BendSquenceRecordDataArray GeometryIntPtrToStruct(BendSquenceRecordData bendData) {
            BendSquenceRecordDataArray bendDataArray = new();
            bendDataArray.bendSquenceRecordInfo = new BendSquenceRecord[bendData.BendSquenceRecordSize];
            for (int i = 0; i < bendData.BendSquenceRecordSize; i++) {
                IntPtr m_BendSquenceRecordPtr = bendData.bendSquenceRecord + i * Marshal.SizeOf(typeof(BendSquenceRecord));
                bendDataArray.bendSquenceRecordInfo[i] = (BendSquenceRecord)Marshal.PtrToStructure(m_BendSquenceRecordPtr, typeof(BendSquenceRecord));
            }
            bendDataArray.basePlaneLength= bendData.basePlaneLength;
            bendDataArray.basePlaneWidth= bendData.basePlaneWidth;
            bendDataArray.basePlaneThickness= bendData.basePlaneThickness;
            // The release call comes after all copying; the returned value holds only managed
            // copies and keeps no reference to bendData's pointer.
            Program3DMethods.ReleaseWorkpieceData();
            return bendDataArray;
        }
        /// <summary>
        /// Inverse of GeometryIntPtrToStruct. A null record array leaves the pointer at IntPtr.Zero
        /// and the size at 0, but the base-plane values are still copied.
        /// </summary>
        public static BendSquenceRecordData GeometryStructToIntPtr(BendSquenceRecordDataArray bendDataAarray) {
            BendSquenceRecordData bendData = new();
            if (bendDataAarray.bendSquenceRecordInfo != null) {
                bendData.BendSquenceRecordSize = bendDataAarray.bendSquenceRecordInfo.Length;
                // One contiguous block of 32 bytes per record, so four records take 128 bytes. The
                // block stays allocated after return, and the native side reads it through
                // bendSquenceRecord.
                bendData.bendSquenceRecord = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BendSquenceRecord)) * bendDataAarray.bendSquenceRecordInfo.Length);
                for (int i = 0; i < bendDataAarray.bendSquenceRecordInfo.Length; i++) {
                    // fDeleteOld is false because the target bytes come fresh from AllocHGlobal
                    // and hold no earlier structure whose contents would need freeing.
                    Marshal.StructureToPtr(bendDataAarray.bendSquenceRecordInfo[i], bendData.bendSquenceRecord + i * Marshal.SizeOf(typeof(BendSquenceRecord)), false);
                }
            }
            bendData.basePlaneLength = bendDataAarray.basePlaneLength;
            bendData.basePlaneThickness = bendDataAarray.basePlaneThickness;
            bendData.basePlaneWidth = bendDataAarray.basePlaneWidth;
            return bendData;
        }

        /// <summary>
        /// C#工具台位数组转IntPtr
        /// </summary>
        /// <param name="toolStationAarray"></param>
        /// <returns></returns>
        public static ToolData ToolStructToIntPtr(ToolStation[] toolStationAarray) {
            List<ToolStation_3D> toolStationArray = new List<ToolStation_3D>();
            for (int i = 0; i < toolStationAarray.Length; i++) {
                ToolStation_3D toolStation = new ToolStation_3D() {
                    punchConfig = new PunchConfig_3D() {
                        s_name = toolStationAarray[i].punchConfig.s_name,
                        s_length = toolStationAarray[i].punchConfig.s_length,
                        s_pos = toolStationAarray[i].punchConfig.s_pos,
                        segmentSize = toolStationAarray[i].punchConfig.segmentSize,
                    },
                    dieConfig = new DieConfig_3D() {
                        s_name = toolStationAarray[i].dieConfig.s_name,
                        s_length = toolStationAarray[i].dieConfig.s_length,
                        s_pos = toolStationAarray[i].dieConfig.s_pos,
                        segmentSize = toolStationAarray[i].dieConfig.segmentSize
                    },
                    toolStationID = toolStationAarray[i].toolStationID
                };
                // Each punch and die gets its own buffer of segmentSize floats, so segmentSize 3
                // takes 12 bytes. It is filled with the first segmentSize entries of s_segments,
                // and Marshal.Copy throws if s_segments is null.
                IntPtr punchSegmentPtr = Marshal.AllocHGlobal(sizeof(float) * toolStationAarray[i].punchConfig.segmentSize);
                Marshal.Copy(toolStationAarray[i].punchConfig.s_segments, 0, punchSegmentPtr, toolStationAarray[i].punchConfig.segmentSize);
                IntPtr dieSegmentPtr = Marshal.AllocHGlobal(sizeof(float) * toolStationAarray[i].dieConfig.segmentSize);
                Marshal.Copy(toolStationAarray[i].dieConfig.s_segments, 0, dieSegmentPtr, toolStationAarray[i].dieConfig.segmentSize);
                // The pointers are set after the initializer because they come from the
                // allocations just made. The struct is a value type, so this must happen before
                // Add stores its copy.
                toolStation.punchConfig.s_segments = punchSegmentPtr;
                toolStation.dieConfig.s_segments = dieSegmentPtr;
                toolStationArray.Add(toolStation);
            }
            ToolStation_3D[] toolStationArray3D = toolStationArray.ToArray();
            ToolData toolData = new();
            if (toolStationArray3D != null) {
                toolData.toolStationInfoSize = toolStationArray3D.Length;
                // The contiguous element block only references the per-station segment buffers
                // without copying them. StructureToPtr also writes each s_name as its own native
                // ANSI string pointer inside the element.
                toolData.toolStation = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ToolStation_3D)) * toolStationArray3D.Length);
                for (int i = 0; i < toolStationArray3D.Length; i++) {
                    Marshal.StructureToPtr(toolStationArray3D[i], toolData.toolStation + i * Marshal.SizeOf(typeof(ToolStation_3D)), false);
                }
            }
            return toolData;
        }
        /// <summary>
        /// intPtr转C#台位数组
        /// </summary>
        /// <param name="toolData"></param>
        /// <returns></returns>
        public static ToolStation[] ToolIntPtrToStruct(ToolData toolData) {
            ToolStation_3D[] toolStation_3D = new ToolStation_3D[toolData.toolStationInfoSize];
            for (int i = 0; i < toolData.toolStationInfoSize; i++) {
                IntPtr m_StepInforPtr = toolData.toolStation + i * Marshal.SizeOf(typeof(ToolStation_3D));
                toolStation_3D[i] = (ToolStation_3D)Marshal.PtrToStructure(m_StepInforPtr, typeof(ToolStation_3D));
            }
            ToolStation[] toolStationArray = new ToolStation[toolStation_3D.Length];
            for(int i = 0;i < toolStation_3D.Length; i++) {
                ToolStation toolStation = new ToolStation() {
                    punchConfig = new PunchConfig() {
                        s_name = toolStation_3D[i].punchConfig.s_name,
                        s_length = toolStation_3D[i].punchConfig.s_length,
                        s_pos = toolStation_3D[i].punchConfig.s_pos,
                        segmentSize = toolStation_3D[i].punchConfig.segmentSize,
                    },
                    dieConfig = new DieConfig() {
                        s_name = toolStation_3D[i].dieConfig.s_name,
                        s_length = toolStation_3D[i].dieConfig.s_length,
                        s_pos = toolStation_3D[i].dieConfig.s_pos,
                        segmentSize = toolStation_3D[i].dieConfig.segmentSize
                    },
                    toolStationID = toolStation_3D[i].toolStationID
                };
                // Arrays are sized from segmentSize, so segmentSize 0 gives empty arrays, and each
                // source pointer must address at least segmentSize floats.
                float[] punchSegment = new float[toolStation_3D[i].punchConfig.segmentSize];
                float[] dieSegment = new float[toolStation_3D[i].dieConfig.segmentSize];
                Marshal.Copy(toolStation_3D[i].punchConfig.s_segments, punchSegment, 0, toolStation_3D[i].punchConfig.segmentSize);
                Marshal.Copy(toolStation_3D[i].dieConfig.s_segments, dieSegment, 0, toolStation_3D[i].dieConfig.segmentSize);
                toolStation.punchConfig.s_segments = punchSegment;
                toolStation.dieConfig.s_segments = dieSegment;
                toolStationArray[i] = toolStation;
            }
            // Runs only after both passes, when names, positions and segment values have all been
            // copied into managed memory.
            Program3DMethods.ReleaseToolData();
            return toolStationArray;
        }
        /// <summary>
        /// Reads stepInfoSize steps at a 236-byte stride, so step 2 starts 472 bytes past stepInfo.
        /// It only copies and makes no release call, leaving the native buffer as it is.
        /// </summary>
        public static StepInfo[] StepIntPtrToStruct(StepInfoData stepInfoData) {
            StepInfo[] stepInfoArray = new StepInfo[stepInfoData.stepInfoSize];
            for (int i = 0; i < stepInfoData.stepInfoSize; i++) {
                IntPtr m_StepInforPtr = stepInfoData.stepInfo + i * Marshal.SizeOf(typeof(StepInfo));
                stepInfoArray[i] = (StepInfo)Marshal.PtrToStructure(m_StepInforPtr, typeof(StepInfo));
            }
            return stepInfoArray;
        }
        /// <summary>
        /// Packs steps into one AllocHGlobal block of 236 bytes per step, which stays allocated
        /// after return. A null array leaves stepInfo at IntPtr.Zero and the size at 0.
        /// </summary>
        public static StepInfoData StepStructToIntPtr(StepInfo[] bendDataAarray) {
            StepInfoData stepInfoData = new();
            if (bendDataAarray != null) {
                stepInfoData.stepInfoSize = bendDataAarray.Length;
                stepInfoData.stepInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(StepInfo)) * bendDataAarray.Length);
                for (int i = 0; i < bendDataAarray.Length; i++) {
                    Marshal.StructureToPtr(bendDataAarray[i], stepInfoData.stepInfo + i * Marshal.SizeOf(typeof(StepInfo)), false);
                }
            }
            return stepInfoData;
        }
    }
}
