/*
 * Numbers native failure causes: 0 is success, 1 to 10 name specific failures, and 100 is the
 * fallback for anything unrecognised.
 */
namespace MelriZa
{
    public enum CC_ERROR_CODE
    {
        SUCCESS = 0,


        INVALID_HANDLE = 1,        


        FILE_NOT_FOUND = 2,         


        SEND_CMD_FAILED = 3,        


        READ_DATA_FAILED = 4,       


        VERIFY_FAILED = 5,          


        FLASH_FAILED = 6,           


        SHAKE_HANDLE_FAILED = 7,    


        CRC_CHECK_FAILED = 8,       


        FLASH_TIMEOUT = 9,          


        FAILED = 10,                


        UNKNOWN_ERROR = 100,        
    };
}
