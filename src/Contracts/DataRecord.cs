/*
 * Defines row and response shapes. RowRecord is a dictionary whose keys match without regard to
 * case. Both response types carry column names and types with a count, and their rows arrive
 * either as one string or as parsed RowRecords.
 */
using System;
using System.Collections.Generic;

namespace GarroLix.Contracts
{
    public class RowRecord : Dictionary<string, object>
    {
        public RowRecord() : base (StringComparer.InvariantCultureIgnoreCase)
        {

        }
    }



    public class DataRecordBase
    {
        public List<Column> Columns { get; set; }
        public int Count { get; set; }
    }

    public class DataRecord : DataRecordBase
    {
        public string Data { get; set; }
    }


    public class DataRecordV1 : DataRecordBase
    {
        public List<RowRecord> Result { get; set; }
    }


    public class Column
    {
        public string Name { get; set; }
        public string DataType { get; set; }
    }
}
