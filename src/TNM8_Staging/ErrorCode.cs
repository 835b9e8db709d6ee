/*
 * Declares integer result codes from 0 to 23, each with an explicit, distinct value, and OK fixed
 * at zero.
 */
namespace TNM8_Staging
{
    public enum ErrorCode
    {
        /// <summary>
        /// Being zero, OK is also the value of default(ErrorCode) and of any unassigned ErrorCode
        /// field.
        /// </summary>
        OK = 0,
        /// <summary>
        /// Each member sets its number explicitly, so reordering members does not change their
        /// values.
        /// </summary>
        SYSTEM_ERROR_INIT = 1,
        SYSTEM_ERROR = 2,
        SYSTEM_EXCEPTION = 3,
        INVALID_ALGORITHM = 4,
        INVALID_INDEX = 5,
        INVALID_SCHEMA_ID = 6,
        INVALID_SITE = 7,
        INVALID_HIST = 8,
        INVALID_BEHAVIOR = 9,
        INVALID_SEX = 10,
        INVALID_SCHEMA_DISCRIMINATOR1 = 11,
        INVALID_SCHEMA_DISCRIMINATOR2 = 12,
        INVALID_SCHEMA_INDEX = 13,
        INVALID_TABLE_INDEX = 14,
        SCHEMA_NOT_APPLICABLE = 15,
        SCHEMA_DISCRIMINATOR_REQUIRED = 16,
        BLANK_SCHEMA_DISCRIMINATOR = 17,
        TABLE_NOT_FOUND = 18,
        STAGE_GROUP_NOT_DEFINED = 19,
        STAGE_GROUP_YP_NOT_REPORTABLE = 20,
        STAGE_GROUP_IS_ERROR = 21,
        STAGE_GROUP_NOT_FOUND = 22,
        STAGING_ELEMENT_MISSING = 23
    }
}
