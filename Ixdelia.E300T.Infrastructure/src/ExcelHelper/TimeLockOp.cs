/*
 * Stores time-lock records in an .xlsx workbook through NPOI, one record per row below a header
 * row. The constructor loads FilePath if the file exists, otherwise it starts an empty book, and
 * all later calls share that in-memory book. Import reads Sheet1 into a cached list. Add appends
 * rows to the first sheet and rewrites the file, or calls Save when there are no sheets. Save
 * writes a new book whose columns come from the property attributes, and Delete changes only the
 * cached list.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace Ixdelia.E300T.Infrastructure.ExcelHelper
{
    public class TimeLockEntity : IEquatable<TimeLockEntity>
    {
        [Description("设备ID")]
        [Colum(0)]
        public string DeviceID { get; set; }

        [Description("时间锁进入密码")]
        [Colum(1)]
        public string TimeLockEnter { get; set; }

        [Description("时间锁密码")]
        [Colum(2)]
        public string TimeLockPassword { get; set; }

        [Description("有效天数")]
        [Colum(3)]
        public string ValidDays { get; set; }

        /// <summary>
        /// Two entities are equal when their DeviceIDs match and the other columns are ignored, so
        /// List.Remove in Delete matches by DeviceID.
        /// </summary>
        public bool Equals(TimeLockEntity other)
        {
            return DeviceID == other?.DeviceID;
        }
    }
    public class TimeLockOp : IExcelReadWrite<TimeLockEntity>
    {
        public string FilePath { get; set; }
        public string StrConn { get; set; }
        XSSFWorkbook book;
        private List<TimeLockEntity> _innerList = new List<TimeLockEntity>();
        public TimeLockOp(string path)
        {
            FilePath = path;
            // When the file is missing the stream is null, the using disposes nothing, and an
            // empty workbook with no sheets is created.
            using var stream = File.Exists(path) ? File.OpenRead(path) : null;
            book = stream != null ? new XSSFWorkbook(stream, false) : new XSSFWorkbook();
        }

        public List<TimeLockEntity> Import()
        {
            // Without a sheet named Sheet1, the previously cached list is returned unchanged.
            if (book.GetSheet("Sheet1") == null) return _innerList;
            var sheet = book.GetSheet("Sheet1");
            List<TimeLockEntity> retList = new List<TimeLockEntity>();
            // Starts one past the first row to skip the header that Save writes; each of the four
            // cells is read as a string, in column order 0 to 3.
            for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
            {
                var row = sheet.GetRow(i);
                TimeLockEntity timeLock = new TimeLockEntity()
                {
                    DeviceID = row.GetCell(0).StringCellValue,
                    TimeLockEnter = row.GetCell(1).StringCellValue,
                    TimeLockPassword = row.GetCell(2).StringCellValue,
                    ValidDays = row.GetCell(3).StringCellValue
                };
                retList.Add(timeLock);
            }
            // The freshly read rows replace the cache that Delete works on.
            return _innerList = retList;
        }
        public void Add(List<TimeLockEntity> list)
        {
            // A book with no sheets has no header yet, so Save writes both the header and the
            // rows.
            if (book.NumberOfSheets == 0)
            {
                Save(list);
            }
            else
            {
                ISheet sheet = book.GetSheetAt(0);
                // The new rows start right after the last row.
                int lastRowNum = sheet.LastRowNum + 1;
                for (int i = 0; i < list.Count; i++)
                {
                    IRow row = sheet.CreateRow(lastRowNum + i);
                    ICell cell = row.CreateCell(0);
                    cell.SetCellValue(list[i].DeviceID);
                    cell = row.CreateCell(1);
                    cell.SetCellValue(list[i].TimeLockEnter);
                    cell = row.CreateCell(2);
                    cell.SetCellValue(list[i].TimeLockPassword);
                    cell = row.CreateCell(3);
                    cell.SetCellValue(list[i].ValidDays);
                }
                // FileMode.Create overwrites the file with the whole workbook, so the old rows are
                // written again along with the new ones.
                using (FileStream fileStream = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
                {
                    book.Write(fileStream);
                    book.Close();
                }
            }
        }
        /// <summary>
        /// Replaces the file's contents with a new book holding one Sheet1, with the header in row
        /// 0 and the list from row 1.
        /// </summary>
        public void Save(List<TimeLockEntity> list)
        {
            IWorkbook hSSFWorkbook = new XSSFWorkbook();
            ISheet sheet = hSSFWorkbook.CreateSheet("Sheet1");
            IRow row = sheet.CreateRow(0);
            PropertyInfo[] propertyInfo = typeof(TimeLockEntity).GetProperties();
            foreach (var item in propertyInfo)
            {
                DescriptionAttribute description = item.GetCustomAttribute<DescriptionAttribute>();
                ColumAttribute attribute = item.GetCustomAttribute<ColumAttribute>();
                // Only properties that carry both attributes get a header cell, placed at the
                // Colum index and holding the Description text.
                if (description == null || attribute == null)
                {
                    continue;
                }
                ICell cell = row.CreateCell(attribute.Index);
                cell.SetCellValue(description.Description);
            }
            // Row i holds list[i - 1], so three entities fill rows 1 to 3 below the header.
            for (int i = 1; i < list.Count + 1; i++)
            {
                TimeLockEntity entity = list[i - 1];
                IRow r = sheet.CreateRow(i);
                foreach (PropertyInfo info in propertyInfo)
                {
                    ColumAttribute attribute = info.GetCustomAttribute<ColumAttribute>();
                    if (attribute == null)
                    {
                        continue;
                    }
                    ICell cell = r.CreateCell(attribute.Index);
                    cell.SetCellValue(info.GetValue(entity).ToString()!);
                }
            }
            // The new book becomes the working one, so a later Add appends to it instead of to the
            // book loaded by the constructor.
            book = (XSSFWorkbook)hSSFWorkbook;
            using (FileStream fs = new FileStream(FilePath, FileMode.Create))
            {
                hSSFWorkbook.Write(fs);
            }
        }

        /// <summary>
        /// Removes the first cached entity with the same DeviceID; the workbook and the file are
        /// left as they are.
        /// </summary>
        public void Delete(TimeLockEntity obj)
        {
            _innerList.Remove(obj);
        }
    }
}
