using System;

namespace AllenbradelyConverter
{
    /// <summary>
    /// Base enumeration of datatypes for interpreting allenbradley datatypes.
    /// </summary>
    public enum DATATYPE
    {
        /// <summary>
        /// undefined datatype
        /// </summary>
        UNDEFINED,
        /// <summary>
        /// bool datatype
        /// </summary>
        BOOL,
        /// <summary>
        /// byte datatype
        /// </summary>
        BYTE,
        /// <summary>
        /// character datatype
        /// </summary>
        CHAR,
        /// <summary>
        /// word datatype
        /// </summary>
        WORD,
        /// <summary>
        /// integer datatype
        /// </summary>
        INT,
        /// <summary>
        /// double word datatype
        /// </summary>
        DWORD,
        /// <summary>
        /// doubel integer datatype
        /// </summary>
        DINT,
        /// <summary>
        /// real datatype
        /// </summary>
        REAL,
        
        /// <summary>
        /// date datatype
        /// </summary>
        DATE,
        /// <summary>
        /// time of day datatype
        /// </summary>
        TIME_OF_DAY,
        /// <summary>
        /// time datatype
        /// </summary>
        TIME,
        /// <summary>
        /// s5 time datatype
        /// </summary>
        S5TIME,
        /// <summary>
        /// date and time datatype
        /// </summary>
        DATE_AND_TIME = 14,
        /// <summary>
        /// array datatype
        /// </summary>
        ARRAY = 16,
        /// <summary>
        /// structural datatype
        /// </summary>
        STRUCT,
        /// <summary>
        /// string datatype
        /// </summary>
        STRING = 19,
        /// <summary>
        /// pointer datatype
        /// </summary>
        POINTER,
        /// <summary>
        /// function block datatype
        /// </summary>
        FB,
        /// <summary>
        /// any datatype
        /// </summary>
        ANY,
        /// <summary>
        /// SFB is given 27, out of order, so that the BLOCK_ values that follow keep the numbers in
        /// their hex comments.
        /// </summary>
        SFB = 27,
        /// <summary>
        /// From here the values are set by hand, so they do not follow from declaration order; a
        /// new member added without a value would take the next number and could clash.
        /// </summary>
        BLOCK_FB = 23, //0x0017,
        BLOCK_FC = 24, //0x0018,
        BLOCK_DB = 25, //0x0019,
        BLOCK_SDB = 26, //0x001A,
        /// <summary>
        /// COUNTER and TIMER come after SFB at 27, and BLOCK_OB ends at 30.
        /// </summary>
        COUNTER = 28, //0x001C,
        TIMER = 29, //0x001D,
        BLOCK_OB = 30, //0x001E,
        /// <summary>
        /// user defined type
        /// </summary>
        UDT,
        /// <summary>
        /// From here the numbers rise without gaps up to VAT at 34.
        /// </summary>
        BLOCK_SFB = 32, //0x0020,
        BLOCK_SFC = 33, //0x0021,
        VAT = 34 //0x0022
    }

    /// <summary>
    /// Memory section for identifier.
    /// </summary>
    public enum SECTION
    {
        /// <summary>
        /// uninitialized section
        /// </summary>
        NONE,
        /// <summary>
        /// input section
        /// </summary>
        INPUT,
        /// <summary>
        /// output section
        /// </summary>
        OUTPUT,
        /// <summary>
        /// in and output section
        /// </summary>
        INOUT,
        /// <summary>
        /// static section
        /// </summary>
        STATIC,
        /// <summary>
        /// dynamic section
        /// </summary>
        DYNAMIC,
        /// <summary>
        /// retval section
        /// </summary>
        RETVAL
    }
    /// <summary>
    /// Accepted types of a task.
    /// </summary>
    public enum TASKTYPE
    {
        /// <summary>
        /// Unkown type
        /// </summary>
        Task_UNKNOWN,
        /// <summary>
        /// Requested main task
        /// </summary>
        Task_MAIN,
        /// <summary>
        /// General task
        /// </summary>
        Task_General,
        /// <summary>
        /// Unscheduled task
        /// </summary>
        Task_Unscheduled
    }
}
