/*
 * Lists the result codes of web service responses. Each code is pinned to an explicit integer, and
 * together they run from 0 to 81 without gaps. Because every value is written out, adding or
 * reordering members leaves existing codes unchanged. A number outside this range still casts to
 * the enum but matches no member.
 */
namespace Pegasus.Griffin.Models.ResponseModels
{
    /// <summary>
    /// Codigos de error de los responses de los WS
    /// </summary>
    public enum ResponseResults
    {
        /// <summary>
        /// Zero is also the enum's default value, so an uninitialized ResponseResults variable or
        /// field reads as SUCCESS.
        /// </summary>
        SUCCESS = 0,
        UNEXPECTED_ERROR = 1,
        NO_CONNECTION = 2,
        SERVER_ERROR = 3,
        FIELD_EMPTY = 4,
        FIELD_INCORRECT = 5,
        TOKEN_INCORRECT = 6,


        ENTITY_NOTFOUND = 7, 
        CARD_EXPIRED = 8, 
        CARD_UNSUPPORTED = 9, 
        CLIENT_BLOCKED = 10, 
        CLIENT_DUPLICATE = 11, 
        CLIENT_NOT_FOUND = 12, 
        CLIENT_WITH_PLATES = 13, 
        CONTRACT_ENTRY_DATE_ERROR = 14, 
        CONTRACT_EXPIRED = 15, 
        CONTRACT_OUT_STOCK = 16, 
        LOGIN_INACTIVE_USER = 17, 
        LOGIN_INCORRECT = 18, 
        ORDERID_REPEATED = 19, 
        PARKING_ALREADY_CONTRACTED = 20, 
        PARKING_DEACTIVATED = 21, 
        PARKING_METER_BLUE_MAX_ELAPSED = 22,  
        /// <summary>
        /// Separate from PARKING_METER_BLUE_MAX_ELAPSED: this member is 23, not 22.
        /// </summary>
        PARKING_METER_BLUE_MAX_ELAPSED1 = 23, 
        PARKING_METER_BLUE_TIME_STAY = 24, 
        PARKING_METER_EXPIRED = 25, 
        PARKING_METER_GREEN_MAX = 26, 
        PARKING_METER_NOT_AUTHORIZED = 27, 
        PARKING_METER_RED_MAX = 28, 
        PARKING_METER_TRANSACTION_ERROR = 29, 
        PASSWORD_INCORRECT = 30, 
        PAYMENT_3DS = 31, 
        PAYMENT_ADDON = 32, 
        PAYMENT_BANKING = 33, 
        PAYMENT_BLOCKED = 34, 
        PAYMENT_DECLINED = 35, 
        PAYMENT_DENIED = 36, 
        PAYMENT_REFERRAL = 37, 
        PAYMENT_STOLEN = 38, 
        PAYMENT_UNDEFINED = 39, 
        PLATE_DUPLICATE = 40, 
        PLATE_IN_USE = 41, 
        PLATE_INVALID = 42, 
        PLATE_MAX_PERMITED = 43, 
        PLATE_TRANSIT = 44,
        VERSION_UNUPDATED = 45, 
        MUST_ACCEPT_TERMS = 46, 
        MUST_CHANGE_EVERYTHING = 47, 
        MUST_CHANGE_PASSWORD = 48, 
        MUST_UPDATE_DATA = 49, 
        /// <summary>
        /// Codes 50 to 65 mostly name a required or badly formatted input field.
        /// </summary>
        CARD_NUMBER_REQUIRED = 50, 
        CLIENT_BIRTHDATE_REQUIRED = 51, 
        CLIENT_NAME_MAX_LENGTH = 52, 
        CLIENT_NAME_REQUIRED = 53, 
        CLIENT_POSTALCODE_REQUIRED = 54, 
        CLIENT_SURNAME_REQUIRED = 55, 
        CLIENT_TELEPHONE_REQUIRED = 56, 
        DNI_INVALID_FORMAT = 57, 
        DNI_REQUIRED = 58, 
        INVOICE_ADDRESS_REQUIRED = 59, 
        INVOICE_CITY_REQUIRED = 60, 
        LOGIN_INVALID_PARAMS = 61, 
        LOGIN_MAX_LENGTH = 62, 
        PASS_ERROR = 63, 
        PLATE_REQUIRED = 64, 
        RESERVATION_DATE_IN_REQUIRED = 65,
        CLIENT_TYPE_INCORRECT = 66,
        NO_PLATES_IN_PARK = 67,
        DEVICE_NOT_FOUND = 68,
        CHARGE_DUPLICATED = 69,
        /// <summary>
        /// NO_CONNECTION (2) and NO_CONNECTION_CHARGERS (70) are separate codes.
        /// </summary>
        NO_CONNECTION_CHARGERS = 70,
        CHARGERS_BAD_RESPONSE = 71,
        CHARGE_CANT_ACTIVATE = 72,
        CHARGE_NOT_FOUND = 73,
        UNAUTHORIZED_CHARGERS = 74,
        CLIENT_WITH_CHARGES = 75,
        CLIENT_WITH_PAYMENTS = 76,
        /// <summary>
        /// The documented members below continue the numbering without gaps through 81.
        /// </summary>
        CHARGE_PENDING_PAYMENT = 77,

        /// <summary>
        /// Client has contracts
        /// </summary>
        CLIENT_WITH_CONTRACTS = 78,
        /// <summary>
        /// City code not found
        /// </summary>
        CITY_NOT_FOUND = 79,
        /// <summary>
        /// Contract expired
        /// </summary> 
        CONTRACT_EXPIRED_DATE = 80,
        /// <summary>
        /// Meter has a fine
        /// </summary>
        PARKING_METER_HAS_FINE = 81
    }
}
