/*
 * Stand-in VXIplug&play instrument driver "sdmm": a simulated digital multimeter.
 * No real instrument or vendor DLL can be had here; this header, sdmm.fp and sdmm.c (built into
 * sdmm_32.dll) stand in for one, keeping the simulated instrument's state in memory.
 */
#ifndef SDMM_HEADER
#define SDMM_HEADER

#include "../visatype.h"

#if defined(__cplusplus) || defined(__cplusplus__)
extern "C" {
#endif

/* Measurement functions (sdmm_configure) */
#define SDMM_FUNC_DCV           1
#define SDMM_FUNC_ACV           2
#define SDMM_FUNC_DCI           (3)

/* Ranges in volts (sdmm_configure_range) */
#define SDMM_RANGE_100MV        0.1
#define SDMM_RANGE_1V           1.0
#define SDMM_RANGE_10V          10.0
#define SDMM_RANGE_100V         100.0

#define SDMM_MAX_SAMPLES        1024L
#define SDMM_OVERLOAD           9.9e37

/* Driver-specific status codes */
#define SDMM_WARN_OVERLOAD      (0x3FFC0801L)
#define SDMM_ERROR_INPUT_LIMIT  (_VI_ERROR+0x3FFC0802L)

/* Required VXIplug&play functions */
ViStatus _VI_FUNC sdmm_init (ViRsrc resourceName, ViBoolean IDQuery,
                             ViBoolean resetDevice, ViSession _VI_FAR *vi);
ViStatus _VI_FUNC sdmm_close (ViSession vi);
ViStatus _VI_FUNC sdmm_reset (ViSession vi);
ViStatus _VI_FUNC sdmm_self_test (ViSession vi, ViInt32 _VI_FAR *selfTestResult,
                                  ViChar _VI_FAR selfTestMessage[]);
ViStatus _VI_FUNC sdmm_error_query (ViSession vi, ViInt32 _VI_FAR *errorCode,
                                    ViChar _VI_FAR errorMessage[]);
ViStatus _VI_FUNC sdmm_error_message (ViSession vi, ViStatus statusCode,
                                      ViChar _VI_FAR message[]);
ViStatus _VI_FUNC sdmm_revision_query (ViSession vi, ViChar _VI_FAR driverRev[],
                                       ViChar _VI_FAR instrRev[]);

/* Instrument functions */
ViStatus _VI_FUNC sdmm_configure (ViSession vi, ViInt32 function, ViInt16 digits);
ViStatus _VI_FUNC sdmm_configure_range (ViSession vi, ViReal64 range);
ViStatus _VI_FUNC sdmm_read (ViSession vi, ViReal64 _VI_FAR *reading);
ViStatus _VI_FUNC sdmm_fetch_waveform (ViSession vi, ViInt32 count,
                                       ViReal64 _VI_FAR waveform[],
                                       ViInt32 _VI_FAR *actualCount);
ViStatus _VI_FUNC sdmm_read_display (ViSession vi, ViChar _VI_FAR display[]);  // front panel text

/* Sets the signal at the input of the simulated instrument at resourceName. */
ViStatus _VI_FUNC sdmm_simulate_input (ViConstString resourceName, ViReal64 dcVolts, ViReal64 acVolts);

#if defined(__cplusplus) || defined(__cplusplus__)
}
#endif

#endif
