/*
 * Stand-in IVI-C instrument driver "spsu": a simulated single-output DC power supply.
 * No real instrument or vendor DLL can be had here; this header, spsu.fp and spsu.c (built into
 * spsu_32.dll) stand in for one, keeping the simulated instrument's state in memory.
 */
#ifndef SPSU_HEADER
#define SPSU_HEADER

#include "../visatype.h"

#if defined(__cplusplus) || defined(__cplusplus__)
extern "C" {
#endif

/* Attributes */
#define SPSU_ATTR_RANGE_CHECK       1050002L    /* ViBoolean */
#define SPSU_ATTR_DRIVER_SETUP      1050007L    /* ViString, read only */
#define SPSU_ATTR_IO_SESSION        1050322L    /* ViSession, read only */
#define SPSU_ATTR_VOLTAGE_LEVEL     1250001L    /* ViReal64, volts, 0 to 30 */
#define SPSU_ATTR_CURRENT_LIMIT     1250005L    /* ViReal64, amperes, 0 to 3 */
#define SPSU_ATTR_OUTPUT_ENABLED    1250006L    /* ViBoolean */
#define SPSU_ATTR_TRIGGER_SOURCE    1250101L    /* ViInt32, 0 to 2 */
#define SPSU_ATTR_LOAD_RESISTANCE   1150001L    /* ViReal64, ohms: the simulated load */
#define SPSU_ATTR_DISPLAY_TEXT      1150002L    /* ViString: the front panel text */

/* Measurement types (spsu_Measure) */
#define SPSU_VAL_MEASURE_VOLTAGE    0
#define SPSU_VAL_MEASURE_CURRENT    1

/* Status codes */
#define IVI_ERROR_INVALID_ATTRIBUTE     (_VI_ERROR+0x3FFA000CL)
#define IVI_ERROR_ATTR_NOT_WRITABLE     (_VI_ERROR+0x3FFA000DL)
#define IVI_ERROR_INVALID_VALUE         (_VI_ERROR+0x3FFA0010L)
#define IVI_ERROR_BAD_CHANNEL_NAME      (_VI_ERROR+0x3FFA0046L)
#define IVI_ERROR_INVALID_OPTION        (_VI_ERROR+0x3FFA0050L)

ViStatus _VI_FUNC spsu_init (ViRsrc resourceName, ViBoolean idQuery, ViBoolean reset, ViSession *vi);
ViStatus _VI_FUNC spsu_InitWithOptions (ViRsrc resourceName, ViBoolean idQuery, ViBoolean reset,
                                        ViConstString optionString, ViSession *newVi);
ViStatus _VI_FUNC spsu_close (ViSession vi);
ViStatus _VI_FUNC spsu_reset (ViSession vi);
ViStatus _VI_FUNC spsu_ResetWithDefaults (ViSession vi);
ViStatus _VI_FUNC spsu_Disable (ViSession vi);
ViStatus _VI_FUNC spsu_self_test (ViSession vi, ViInt16 *testResult, ViChar testMessage[]);
ViStatus _VI_FUNC spsu_revision_query (ViSession vi, ViChar driverRev[], ViChar instrRev[]);
ViStatus _VI_FUNC spsu_error_query (ViSession vi, ViInt32 *errorCode, ViChar errorMessage[]);
ViStatus _VI_FUNC spsu_error_message (ViSession vi, ViStatus errorCode, ViChar errorMessage[256]);
ViStatus _VI_FUNC spsu_GetError (ViSession vi, ViStatus *code, ViInt32 bufferSize, ViChar description[]);
ViStatus _VI_FUNC spsu_ClearError (ViSession vi);
ViStatus _VI_FUNC spsu_InvalidateAllAttributes (ViSession vi);
ViStatus _VI_FUNC spsu_LockSession (ViSession vi, ViBoolean *callerHasLock);
ViStatus _VI_FUNC spsu_UnlockSession (ViSession vi, ViBoolean *callerHasLock);

ViStatus _VI_FUNC spsu_GetAttributeViInt32 (ViSession vi, ViConstString channelName, ViAttr attributeId, ViInt32 *value);
ViStatus _VI_FUNC spsu_GetAttributeViReal64 (ViSession vi, ViConstString channelName, ViAttr attributeId, ViReal64 *value);
ViStatus _VI_FUNC spsu_GetAttributeViBoolean (ViSession vi, ViConstString channelName, ViAttr attributeId, ViBoolean *value);
ViStatus _VI_FUNC spsu_GetAttributeViSession (ViSession vi, ViConstString channelName, ViAttr attributeId, ViSession *value);
ViStatus _VI_FUNC spsu_GetAttributeViString (ViSession vi, ViConstString channelName, ViAttr attributeId,
                                             ViInt32 bufferSize, ViChar value[]);
ViStatus _VI_FUNC spsu_SetAttributeViInt32 (ViSession vi, ViConstString channelName, ViAttr attributeId, ViInt32 value);
ViStatus _VI_FUNC spsu_SetAttributeViReal64 (ViSession vi, ViConstString channelName, ViAttr attributeId, ViReal64 value);
ViStatus _VI_FUNC spsu_SetAttributeViBoolean (ViSession vi, ViConstString channelName, ViAttr attributeId, ViBoolean value);
ViStatus _VI_FUNC spsu_SetAttributeViSession (ViSession vi, ViConstString channelName, ViAttr attributeId, ViSession value);
ViStatus _VI_FUNC spsu_SetAttributeViString (ViSession vi, ViConstString channelName, ViAttr attributeId, ViConstString value);

/* Measures the output: measurementType is SPSU_VAL_MEASURE_VOLTAGE or SPSU_VAL_MEASURE_CURRENT. */
ViStatus _VI_FUNC spsu_Measure (ViSession vi, ViConstString channelName, ViInt32 measurementType,
                                ViReal64 *measurement);

#if defined(__cplusplus) || defined(__cplusplus__)
}
#endif

#endif
