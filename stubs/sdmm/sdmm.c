/*
 * Stand-in VXIplug&play instrument driver "sdmm", built into sdmm_32.dll (an ELF shared object
 * under the name a Windows driver DLL has). It simulates digital multimeters in memory: each
 * resource name is one instrument, whose configuration and input signal outlive its sessions.
 */
#include <math.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include "sdmm.h"

#define MAX_INSTRUMENTS 8
#define MAX_SESSIONS    16
#define SAMPLES_PER_PERIOD 16
#define MAX_INPUT_VOLTS 1000.0

typedef struct {
    char resource[256];
    ViInt32 function;
    ViInt16 digits;
    ViReal64 range;
    ViReal64 dcVolts;
    ViReal64 acVolts;
} Instrument;

typedef struct {
    Instrument *instrument;     /* NULL: the session is closed */
    ViStatus lastError;
} Session;

static Instrument instruments[MAX_INSTRUMENTS];
static Session sessions[MAX_SESSIONS];

static void reset_instrument (Instrument *instr)
{
    instr->function = SDMM_FUNC_DCV;
    instr->digits = 5;
    instr->range = SDMM_RANGE_10V;
}

/* The instrument at a resource name of the form "<interface><n>::...::INSTR", or NULL. */
static Instrument *find_instrument (ViConstString resourceName, int create)
{
    size_t len = resourceName ? strlen (resourceName) : 0;
    int i;
    if (len < 8 || len >= sizeof instruments[0].resource || strstr (resourceName, "::") == NULL
        || strcasecmp (resourceName + len - 7, "::INSTR") != 0)
        return NULL;
    for (i = 0; i < MAX_INSTRUMENTS; i++)
        if (strcasecmp (instruments[i].resource, resourceName) == 0)
            return &instruments[i];
    for (i = 0; create && i < MAX_INSTRUMENTS; i++)
        if (instruments[i].resource[0] == '\0') {
            strcpy (instruments[i].resource, resourceName);
            reset_instrument (&instruments[i]);
            return &instruments[i];
        }
    return NULL;
}

static Session *find_session (ViSession vi)
{
    if (vi < 1 || vi > MAX_SESSIONS || sessions[vi - 1].instrument == NULL)
        return NULL;
    return &sessions[vi - 1];
}

/* Records an error status as the session's last error and returns it. */
static ViStatus fail (Session *session, ViStatus status)
{
    if (session != NULL && status < 0)
        session->lastError = status;
    return status;
}

ViStatus _VI_FUNC sdmm_init (ViRsrc resourceName, ViBoolean IDQuery,
                             ViBoolean resetDevice, ViSession *vi)
{
    Instrument *instr;
    int i;
    if (vi == NULL)
        return VI_ERROR_PARAMETER4;
    *vi = VI_NULL;
    instr = find_instrument (resourceName, 1);
    if (instr == NULL)
        return VI_ERROR_RSRC_NFOUND;
    /* IDQuery: every simulated instrument identifies itself as an sdmm, so the query passes. */
    if (resetDevice)
        reset_instrument (instr);
    for (i = 0; i < MAX_SESSIONS; i++)
        if (sessions[i].instrument == NULL) {
            sessions[i].instrument = instr;
            sessions[i].lastError = VI_SUCCESS;
            *vi = (ViSession) (i + 1);
            return VI_SUCCESS;
        }
    return VI_ERROR_RSRC_NFOUND;
}

ViStatus _VI_FUNC sdmm_close (ViSession vi)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    session->instrument = NULL;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC sdmm_reset (ViSession vi)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    reset_instrument (session->instrument);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC sdmm_self_test (ViSession vi, ViInt32 *selfTestResult, ViChar selfTestMessage[])
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    /* The input protection trips above the maximum input. */
    if (fabs (session->instrument->dcVolts) + fabs (session->instrument->acVolts) > MAX_INPUT_VOLTS) {
        *selfTestResult = 1;
        strcpy (selfTestMessage, "Input protection tripped");
    } else {
        *selfTestResult = 0;
        strcpy (selfTestMessage, "Self test passed");
    }
    return VI_SUCCESS;
}

ViStatus _VI_FUNC sdmm_error_message (ViSession vi, ViStatus statusCode, ViChar message[])
{
    const char *text;
    if (vi != VI_NULL && find_session (vi) == NULL)
        return VI_ERROR_INV_OBJECT;
    switch (statusCode) {
    case VI_SUCCESS:             text = "No error"; break;
    case SDMM_WARN_OVERLOAD:     text = "Warning: the input exceeds the range (overload)"; break;
    case SDMM_ERROR_INPUT_LIMIT: text = "The input exceeds the instrument's maximum input"; break;
    case VI_ERROR_INV_OBJECT:    text = "The session is not open"; break;
    case VI_ERROR_RSRC_NFOUND:   text = "No instrument at this resource name"; break;
    case VI_ERROR_PARAMETER1: case VI_ERROR_PARAMETER2:
    case VI_ERROR_PARAMETER3: case VI_ERROR_PARAMETER4:
        sprintf (message, "Parameter %d is out of range", (int) (statusCode - VI_ERROR_PARAMETER1 + 1));
        return VI_SUCCESS;
    default:
        sprintf (message, "Unknown status code 0x%08X", (unsigned int) statusCode);
        return VI_WARN_UNKNOWN_STATUS;
    }
    strcpy (message, text);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC sdmm_error_query (ViSession vi, ViInt32 *errorCode, ViChar errorMessage[])
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    *errorCode = session->lastError;
    sdmm_error_message (vi, session->lastError, errorMessage);
    session->lastError = VI_SUCCESS;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC sdmm_revision_query (ViSession vi, ViChar driverRev[], ViChar instrRev[])
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    strcpy (driverRev, "1.0.0");
    sprintf (instrRev, "SDMM simulated at %s", session->instrument->resource);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC sdmm_configure (ViSession vi, ViInt32 function, ViInt16 digits)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    if (function < SDMM_FUNC_DCV || function > SDMM_FUNC_DCI)
        return fail (session, VI_ERROR_PARAMETER2);
    if (digits < 4 || digits > 6)
        return fail (session, VI_ERROR_PARAMETER3);
    session->instrument->function = function;
    session->instrument->digits = digits;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC sdmm_configure_range (ViSession vi, ViReal64 range)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    if (range != SDMM_RANGE_100MV && range != SDMM_RANGE_1V && range != SDMM_RANGE_10V
        && range != SDMM_RANGE_100V)
        return fail (session, VI_ERROR_PARAMETER2);
    session->instrument->range = range;
    return VI_SUCCESS;
}

/* The input quantity the instrument's function measures at sample n of a period (-1: the mean). */
static ViReal64 measure (const Instrument *instr, int n)
{
    ViReal64 ripple = n < 0 ? 0.0
        : instr->acVolts * sqrt (2.0) * sin (2.0 * M_PI * n / SAMPLES_PER_PERIOD);
    switch (instr->function) {
    case SDMM_FUNC_ACV: return instr->acVolts;
    case SDMM_FUNC_DCI: return (instr->dcVolts + ripple) / 1000.0;     /* through a 1 kOhm shunt */
    default:            return instr->dcVolts + ripple;
    }
}

/* A reading as the instrument shows it: rounded to its digits on its range, or the overload value. */
static ViStatus reading_of (const Instrument *instr, ViReal64 value, ViReal64 *reading)
{
    ViReal64 step = instr->range * 2.0 / pow (10.0, instr->digits);
    if (fabs (instr->dcVolts) + fabs (instr->acVolts) > MAX_INPUT_VOLTS)
        return SDMM_ERROR_INPUT_LIMIT;
    if (fabs (value) > instr->range * 1.2) {
        *reading = SDMM_OVERLOAD;
        return SDMM_WARN_OVERLOAD;
    }
    *reading = round (value / step) * step;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC sdmm_read (ViSession vi, ViReal64 *reading)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    return fail (session, reading_of (session->instrument, measure (session->instrument, -1), reading));
}

ViStatus _VI_FUNC sdmm_fetch_waveform (ViSession vi, ViInt32 count, ViReal64 waveform[],
                                       ViInt32 *actualCount)
{
    Session *session = find_session (vi);
    ViStatus status = VI_SUCCESS;
    int i;
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    if (count < 1 || count > SDMM_MAX_SAMPLES)
        return fail (session, VI_ERROR_PARAMETER2);
    for (i = 0; i < count && status >= 0; i++) {
        ViStatus sample = reading_of (session->instrument, measure (session->instrument, i), &waveform[i]);
        if (sample != VI_SUCCESS)
            status = sample;
    }
    *actualCount = i;
    return fail (session, status);
}

ViStatus _VI_FUNC sdmm_read_display (ViSession vi, ViChar display[])
{
    static const char *units[] = { "", "VDC", "VAC", "ADC" };
    Session *session = find_session (vi);
    ViReal64 reading;
    ViStatus status;
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    status = reading_of (session->instrument, measure (session->instrument, -1), &reading);
    if (status == SDMM_WARN_OVERLOAD)
        sprintf (display, "OVLD %s", units[session->instrument->function]);
    else if (status == VI_SUCCESS)
        sprintf (display, "%+.*f %s", session->instrument->digits, reading, units[session->instrument->function]);
    return fail (session, status);
}

ViStatus _VI_FUNC sdmm_simulate_input (ViConstString resourceName, ViReal64 dcVolts, ViReal64 acVolts)
{
    Instrument *instr = find_instrument (resourceName, 1);
    if (instr == NULL)
        return VI_ERROR_RSRC_NFOUND;
    if (acVolts < 0)
        return VI_ERROR_PARAMETER3;
    instr->dcVolts = dcVolts;
    instr->acVolts = acVolts;
    return VI_SUCCESS;
}
