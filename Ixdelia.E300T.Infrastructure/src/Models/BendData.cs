/*
 * Declares the sequential structs exchanged with native bending code and converts between a native
 * block of array pointers with counts and managed arrays. IntPtrToStruct walks each native array
 * by pointer arithmetic, copies every element into a managed struct, re-reads each work name as
 * UTF-8 and then calls Smart3DBend.ReleaseGenerateObject. StructToIntptr goes the other way,
 * allocating one unmanaged block per non-null array and writing the elements into it, so the
 * caller owns that memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixdelia.E300T.Infrastructure.Models
{
        public class BendStruct
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct BendInfo
        {
            public float angle;

            public float width;

            public int modelID;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ModelInfo
        {
            /// <summary>
            /// Marshaled as a pointer to a native ANSI string, so the struct holds the pointer, not
            /// the characters.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string name; // [32]

            public int length;

            public int position;
            /// <summary>
            /// ByValArray with SizeConst 8 lays the eight ints inline in the struct rather than
            /// behind a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public int[] segments; // [8]
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]

        public struct EnviormentInfo
        {
            public ModelInfo punch;

            public ModelInfo die;

            [MarshalAs(UnmanagedType.LPStr)]
            public string MachineName; // [32]
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]

        public struct SheetMetalInfo
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string workPeicePath; // [128]

            [MarshalAs(UnmanagedType.LPStr)]
            public string WorkName; // [128]

            public float Thickness;

            public BendInfo bendInfo;
        }

        /// <summary>
        /// Each pointer is the start of a native array and the matching Size field is its element
        /// count, not a byte count; with no StructLayout attribute the struct still has the default
        /// sequential layout.
        /// </summary>
        public struct BendData
        {
            
            public IntPtr enviormentInfo;

            public IntPtr sheetMetalInfo;

            public IntPtr sportInfo;

            public IntPtr BendSqlInform;

            public int enviormentInfoSize;

            public int sheetMetalInfoSize;

            public int sportInfoSize;

            public int bendSqlInformSize;
        }

        /// <summary>
        /// Managed counterpart of BendData; StructToIntptr skips any array left null.
        /// </summary>
        public struct BendDataAarray
        {
            public EnviormentInfo[] enviormentInfo;

            public SheetMetalInfo[] sheetMetalInfo;

            public SportInfo[] sportInfo;

            public int[] bendSqlInform;
        }

        /// <summary>
        /// Eight floats with default sequential layout, so Marshal.SizeOf gives 32 bytes and
        /// element 2 of a native array starts 64 bytes after its base.
        /// </summary>
        public struct SportInfo
        {
            public float x1;

            public float x2;

            public float z1;

            public float z2;

            public float r1;

            public float r2;

            public float dx1_retract;

            public float dx2_retract;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]

        public struct StandardPunchData
        {
            private float width;

            private float height;

            private float radius;

            private float toolNoseAngle;

        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]

        public struct StandardDieData
        {
            private float width;

            private float height;

            private float radius;

            private float vOpenAngle;

            private float vOpenWidth;

        }

        #region "与C#交互"


        /// <summary>
        /// 将指针转结构体
        /// </summary>
        /// <param name="bendData">按照BendData格式存储的弯曲参数</param>
        /// <returns>根据BendData转成的结构体</returns>
        public static BendDataAarray IntPtrToStruct(BendData bendData)
        {
            // A size of 0 gives an empty array and skips its loop, so a pointer whose count is 0
            // is never read.
            BendDataAarray temp = new BendDataAarray();
            temp.enviormentInfo = new EnviormentInfo[bendData.enviormentInfoSize];
            for (int i = 0; i < bendData.enviormentInfoSize; i++)
            {
                //内存地址向前偏移，指向下一个结构体（结构体 * 索引）
                IntPtr pModuleTemp = new IntPtr(bendData.enviormentInfo.ToInt64() + i * Marshal.SizeOf(typeof(EnviormentInfo)));
                // Convert unmanaged memory to managed data. 
                temp.enviormentInfo[i] = (EnviormentInfo)Marshal.PtrToStructure(pModuleTemp, typeof(EnviormentInfo));
            }

            temp.sheetMetalInfo = new SheetMetalInfo[bendData.sheetMetalInfoSize];
            for (int i = 0; i < bendData.sheetMetalInfoSize; i++)
            {
                //内存地址向前偏移，指向下一个结构体（结构体 * 索引）
                IntPtr pModuleTemp = new IntPtr(bendData.sheetMetalInfo.ToInt64() + i * Marshal.SizeOf(typeof(SheetMetalInfo)));
                // Convert unmanaged memory to managed data. 
                temp.sheetMetalInfo[i] = (SheetMetalInfo)Marshal.PtrToStructure(pModuleTemp, typeof(SheetMetalInfo));
                // Reads the name's native bytes directly as UTF-8 so names written in UTF-8 by
                // the native side read correctly.
                IntPtr pWorkName = Marshal.ReadIntPtr(pModuleTemp, Marshal.OffsetOf(typeof(SheetMetalInfo), "WorkName").ToInt32());
                // The offset comes from Marshal.OffsetOf, so it tracks the struct layout, and this
                // overwrites the ANSI-decoded value PtrToStructure set a line earlier.
                temp.sheetMetalInfo[i].WorkName = Marshal.PtrToStringUTF8(pWorkName);

            }

            temp.sportInfo = new SportInfo[bendData.sportInfoSize];
            for (int i = 0; i < bendData.sportInfoSize; i++)
            {
                //内存地址向前偏移，指向下一个结构体（结构体 * 索引）
                IntPtr pModuleTemp = new IntPtr(bendData.sportInfo.ToInt64() + i * Marshal.SizeOf(typeof(SportInfo)));
                // Convert unmanaged memory to managed data. 
                temp.sportInfo[i] = (SportInfo)Marshal.PtrToStructure(pModuleTemp, typeof(SportInfo));
            }


            temp.bendSqlInform = new int[bendData.bendSqlInformSize];
            // Same stride pattern with int: element 3 is read 12 bytes after BendSqlInform, since
            // an int is 4 bytes.
            for (int i = 0; i < bendData.bendSqlInformSize; i++)
            {
                //内存地址向前偏移，指向下一个结构体（结构体 * 索引）
                IntPtr pModuleTemp = new IntPtr(bendData.BendSqlInform.ToInt64() + i * Marshal.SizeOf(typeof(int)));
                // Convert unmanaged memory to managed data. 
                temp.bendSqlInform[i] = (int)Marshal.PtrToStructure(pModuleTemp, typeof(int));
            }
            // Called only after all four arrays are copied; PtrToStructure and PtrToStringUTF8
            // build managed values, so the returned arrays hold no pointers into the source
            // buffers.
            Infrastructure.StaticMethods.Smart3DBend.ReleaseGenerateObject();
            return temp;
        }

        /// <summary>
        /// 将结构体转指针
        /// </summary>
        /// <param name="bendDataAarray">按照BendData格式的工件折弯参数</param>
        /// <returns>根据BendData格式转成特定的Intpter </returns>
        public static BendData StructToIntptr(BendDataAarray bendDataAarray)
        {
            // Arrays left null keep IntPtr.Zero and a size of 0 in the result.
            BendData temp = new BendData();
            if (bendDataAarray.enviormentInfo != null)
            {
                temp.enviormentInfoSize = bendDataAarray.enviormentInfo.Length;
                // The block is not freed in this method, so ownership passes with the returned
                // BendData.
                temp.enviormentInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(EnviormentInfo)) * bendDataAarray.enviormentInfo.Length);
                for (int i = 0; i < bendDataAarray.enviormentInfo.Length; i++)
                {
                    // fDeleteOld is false because the block is freshly allocated and holds nothing
                    // to free; LPStr fields such as the model and machine names get their own
                    // native string allocations.
                    Marshal.StructureToPtr(bendDataAarray.enviormentInfo[i], (temp.enviormentInfo + i * Marshal.SizeOf(typeof(EnviormentInfo))), false);
                }
            }

            if (bendDataAarray.sheetMetalInfo != null)
            {
                temp.sheetMetalInfoSize = bendDataAarray.sheetMetalInfo.Length;
                // Each element goes at base plus index times Marshal.SizeOf, the same stride
                // IntPtrToStruct uses to read it back.
                temp.sheetMetalInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SheetMetalInfo)) * bendDataAarray.sheetMetalInfo.Length);
                for (int i = 0; i < bendDataAarray.sheetMetalInfo.Length; i++)
                {
                    Marshal.StructureToPtr(bendDataAarray.sheetMetalInfo[i], (temp.sheetMetalInfo + i * Marshal.SizeOf(typeof(SheetMetalInfo))), false);
                }
            }

            if (bendDataAarray.sportInfo != null)
            {
                temp.sportInfoSize = bendDataAarray.sportInfo.Length;
                temp.sportInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SportInfo)) * bendDataAarray.sportInfo.Length);
                for (int i = 0; i < bendDataAarray.sportInfo.Length; i++)
                {
                    Marshal.StructureToPtr(bendDataAarray.sportInfo[i], (temp.sportInfo + i * Marshal.SizeOf(typeof(SportInfo))), false);
                }
            }

            if (bendDataAarray.bendSqlInform != null)
            {
                temp.bendSqlInformSize = bendDataAarray.bendSqlInform.Length;
                temp.BendSqlInform = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * bendDataAarray.bendSqlInform.Length);
                for (int i = 0; i < bendDataAarray.bendSqlInform.Length; i++)
                {
                    // Each int is boxed and written as a 4-byte value, element i at offset i * 4.
                    Marshal.StructureToPtr(bendDataAarray.bendSqlInform[i], (temp.BendSqlInform + i * Marshal.SizeOf(typeof(int))), false);
                }
            }
            return temp;
        }
        #endregion
    }
}
