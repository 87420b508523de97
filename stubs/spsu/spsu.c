/*
 * Stand-in IVI-C instrument driver "spsu", built into spsu_32.dll (an ELF shared object under
 * the name a Windows driver DLL has). It simulates DC power supplies in memory: each resource
 * name is one instrument, whose settings outlive its sessions; the option string, range
 * checking, locks and errors belong to a session.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "spsu.h"

#define MAX_INSTRUMENTS 8
#define MAX_SESSIONS    16

typedef struct {
    char resource[256];
    ViReal64 voltage, currentLimit, load;
    ViBoolean outputEnabled;
    ViInt32 triggerSource;
    char displayText[64];
} Instrument;

typedef struct {
    Instrument *instrument;     /* NULL: the session is closed */
    ViBoolean rangeCheck;
    char driverSetup[128];
    int locks;
    ViStatus errorCode;
    char errorDescription[256];
} Session;

static Instrument instruments[MAX_INSTRUMENTS];
static Session sessions[MAX_SESSIONS];

static void reset_instrument (Instrument *instr)
{
    instr->voltage = 0.0;
    instr->currentLimit = 1.0;
    instr->outputEnabled = VI_FALSE;
    instr->triggerSource = 0;
    strcpy (instr->displayText, "");
}

/* The instrument at a resource name of the form "<interface><n>::...::INSTR", or NULL. */
static Instrument *find_instrument (ViConstString resourceName)
{
    size_t len = resourceName ? strlen (resourceName) : 0;
    int i;
    if (len < 8 || len >= sizeof instruments[0].resource || strstr (resourceName, "::") == NULL
        || strcasecmp (resourceName + len - 7, "::INSTR") != 0)
        return NULL;
    for (i = 0; i < MAX_INSTRUMENTS; i++)
        if (strcasecmp (instruments[i].resource, resourceName) == 0)
            return &instruments[i];
    for (i = 0; i < MAX_INSTRUMENTS; i++)
        if (instruments[i].resource[0] == '\0') {
            strcpy (instruments[i].resource, resourceName);
            instruments[i].load = 10.0;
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

ViStatus _VI_FUNC spsu_error_message (ViSession vi, ViStatus errorCode, ViChar errorMessage[256])
{
    const char *text;
    if (vi != VI_NULL && find_session (vi) == NULL)
        return VI_ERROR_INV_OBJECT;
    switch (errorCode) {
    case VI_SUCCESS:                  text = "No error"; break;
    case VI_ERROR_INV_OBJECT:         text = "The session is not open"; break;
    case VI_ERROR_RSRC_NFOUND:        text = "No instrument at this resource name"; break;
    case IVI_ERROR_INVALID_ATTRIBUTE: text = "Unknown attribute, or an attribute of another type"; break;
    case IVI_ERROR_ATTR_NOT_WRITABLE: text = "The attribute is read only"; break;
    case IVI_ERROR_INVALID_VALUE:     text = "The value is out of the attribute's range"; break;
    case IVI_ERROR_BAD_CHANNEL_NAME:  text = "Unknown channel name"; break;
    case IVI_ERROR_INVALID_OPTION:    text = "The option string holds an unknown option or value"; break;
    case VI_ERROR_PARAMETER1: case VI_ERROR_PARAMETER2: case VI_ERROR_PARAMETER3:
    case VI_ERROR_PARAMETER4: case VI_ERROR_PARAMETER5:
        sprintf (errorMessage, "Parameter %d is out of range", (int) (errorCode - VI_ERROR_PARAMETER1 + 1));
        return VI_SUCCESS;
    default:
        sprintf (errorMessage, "Unknown status code 0x%08X", (unsigned int) errorCode);
        return VI_WARN_UNKNOWN_STATUS;
    }
    strcpy (errorMessage, text);
    return VI_SUCCESS;
}

/* Records an error status as the session's error and returns it. */
static ViStatus fail (Session *session, ViStatus status)
{
    if (status < 0) {
        session->errorCode = status;
        spsu_error_message (VI_NULL, status, session->errorDescription);
    }
    return status;
}

static int parse_flag (const char *value, ViBoolean *flag)
{
    if (strcmp (value, "1") == 0 || strcasecmp (value, "true") == 0)
        *flag = VI_TRUE;
    else if (strcmp (value, "0") == 0 || strcasecmp (value, "false") == 0)
        *flag = VI_FALSE;
    else
        return 0;
    return 1;
}

/* Reads "Name=Value, ...": DriverSetup takes the rest of the string; the other IVI options are
   flags, of which this driver keeps RangeCheck. */
static ViStatus parse_options (ViConstString optionString, Session *session)
{
    static const char *flags[] = { "RangeCheck", "QueryInstrStatus", "Cache", "Simulate",
                                   "RecordCoercions", "InterchangeCheck" };
    char options[512], *option, *next;
    if (optionString == NULL || strlen (optionString) >= sizeof options)
        return IVI_ERROR_INVALID_OPTION;
    strcpy (options, optionString);
    for (option = options; *option != '\0'; option = next) {
        char *name, *value;
        ViBoolean flag;
        size_t i;
        while (*option == ' ' || *option == ',')
            option++;
        if (*option == '\0')
            break;
        name = option;
        value = strchr (name, '=');
        if (value == NULL)
            return IVI_ERROR_INVALID_OPTION;
        *value++ = '\0';
        while (value[0] == ' ')
            value++;
        if (strcasecmp (name, "DriverSetup") == 0) {
            snprintf (session->driverSetup, sizeof session->driverSetup, "%s", value);
            break;
        }
        next = value + strcspn (value, ",");
        if (*next != '\0')
            *next++ = '\0';
        for (i = 0; i < sizeof flags / sizeof flags[0] && strcasecmp (name, flags[i]) != 0; i++)
            ;
        if (i == sizeof flags / sizeof flags[0] || !parse_flag (value, &flag))
            return IVI_ERROR_INVALID_OPTION;
        if (i == 0)
            session->rangeCheck = flag;
    }
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_InitWithOptions (ViRsrc resourceName, ViBoolean idQuery, ViBoolean reset,
                                        ViConstString optionString, ViSession *newVi)
{
    Instrument *instr;
    Session session;
    ViStatus status;
    int i;
    if (newVi == NULL)
        return VI_ERROR_PARAMETER5;
    *newVi = VI_NULL;
    instr = find_instrument (resourceName);
    if (instr == NULL)
        return VI_ERROR_RSRC_NFOUND;
    memset (&session, 0, sizeof session);
    session.instrument = instr;
    session.rangeCheck = VI_TRUE;
    status = parse_options (optionString, &session);
    if (status < 0)
        return status;
    /* idQuery: every simulated instrument identifies itself as an spsu, so the query passes. */
    if (reset)
        reset_instrument (instr);
    for (i = 0; i < MAX_SESSIONS; i++)
        if (sessions[i].instrument == NULL) {
            sessions[i] = session;
            *newVi = (ViSession) (i + 1);
            return VI_SUCCESS;
        }
    return VI_ERROR_RSRC_NFOUND;
}

ViStatus _VI_FUNC spsu_init (ViRsrc resourceName, ViBoolean idQuery, ViBoolean reset, ViSession *vi)
{
    return spsu_InitWithOptions (resourceName, idQuery, reset, "", vi);
}

ViStatus _VI_FUNC spsu_close (ViSession vi)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    session->instrument = NULL;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_reset (ViSession vi)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    reset_instrument (session->instrument);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_ResetWithDefaults (ViSession vi)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    reset_instrument (session->instrument);
    session->rangeCheck = VI_TRUE;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_Disable (ViSession vi)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    session->instrument->outputEnabled = VI_FALSE;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_self_test (ViSession vi, ViInt16 *testResult, ViChar testMessage[])
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    /* The supply tests itself only with its output off. */
    *testResult = session->instrument->outputEnabled ? 1 : 0;
    strcpy (testMessage, *testResult ? "Self test refused: the output is enabled" : "Self test passed");
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_revision_query (ViSession vi, ViChar driverRev[], ViChar instrRev[])
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    strcpy (driverRev, "1.0.0");
    sprintf (instrRev, "SPSU simulated at %s", session->instrument->resource);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_error_query (ViSession vi, ViInt32 *errorCode, ViChar errorMessage[])
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    *errorCode = session->errorCode;
    spsu_error_message (VI_NULL, session->errorCode, errorMessage);
    session->errorCode = VI_SUCCESS;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_GetError (ViSession vi, ViStatus *code, ViInt32 bufferSize, ViChar description[])
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    if (bufferSize < 0)
        return VI_ERROR_PARAMETER3;
    *code = session->errorCode;
    if (bufferSize > 0)
        snprintf (description, (size_t) bufferSize, "%s", session->errorCode ? session->errorDescription : "");
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_ClearError (ViSession vi)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    session->errorCode = VI_SUCCESS;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_InvalidateAllAttributes (ViSession vi)
{
    /* The stand-in caches no attribute, so there is nothing to invalidate. */
    return find_session (vi) ? VI_SUCCESS : VI_ERROR_INV_OBJECT;
}

ViStatus _VI_FUNC spsu_LockSession (ViSession vi, ViBoolean *callerHasLock)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    if (callerHasLock == NULL || !*callerHasLock)
        session->locks++;
    if (callerHasLock != NULL)
        *callerHasLock = VI_TRUE;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_UnlockSession (ViSession vi, ViBoolean *callerHasLock)
{
    Session *session = find_session (vi);
    if (session == NULL)
        return VI_ERROR_INV_OBJECT;
    if ((callerHasLock == NULL || *callerHasLock) && session->locks > 0)
        session->locks--;
    if (callerHasLock != NULL)
        *callerHasLock = VI_FALSE;
    return VI_SUCCESS;
}

/* The session of vi when channelName names its one output ("" or "Output1"). */
static ViStatus check (ViSession vi, ViConstString channelName, Session **session)
{
    *session = find_session (vi);
    if (*session == NULL)
        return VI_ERROR_INV_OBJECT;
    if (channelName == NULL || (channelName[0] != '\0' && strcasecmp (channelName, "Output1") != 0))
        return fail (*session, IVI_ERROR_BAD_CHANNEL_NAME);
    return VI_SUCCESS;
}

static ViStatus real_attribute (ViSession vi, ViConstString channelName, ViAttr attributeId,
                                ViReal64 *value, int write)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    ViReal64 *field, max;
    if (status < 0)
        return status;
    switch (attributeId) {
    case SPSU_ATTR_VOLTAGE_LEVEL:   field = &session->instrument->voltage; max = 30.0; break;
    case SPSU_ATTR_CURRENT_LIMIT:   field = &session->instrument->currentLimit; max = 3.0; break;
    case SPSU_ATTR_LOAD_RESISTANCE: field = &session->instrument->load; max = 1e9; break;
    default: return fail (session, IVI_ERROR_INVALID_ATTRIBUTE);
    }
    if (!write) {
        *value = *field;
        return VI_SUCCESS;
    }
    if ((session->rangeCheck && (*value < 0.0 || *value > max))
        || (attributeId == SPSU_ATTR_LOAD_RESISTANCE && *value <= 0.0))
        return fail (session, IVI_ERROR_INVALID_VALUE);
    *field = *value;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_GetAttributeViReal64 (ViSession vi, ViConstString channelName, ViAttr attributeId, ViReal64 *value)
{
    return real_attribute (vi, channelName, attributeId, value, 0);
}

ViStatus _VI_FUNC spsu_SetAttributeViReal64 (ViSession vi, ViConstString channelName, ViAttr attributeId, ViReal64 value)
{
    return real_attribute (vi, channelName, attributeId, &value, 1);
}

ViStatus _VI_FUNC spsu_GetAttributeViInt32 (ViSession vi, ViConstString channelName, ViAttr attributeId, ViInt32 *value)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    if (status < 0)
        return status;
    if (attributeId != SPSU_ATTR_TRIGGER_SOURCE)
        return fail (session, IVI_ERROR_INVALID_ATTRIBUTE);
    *value = session->instrument->triggerSource;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_SetAttributeViInt32 (ViSession vi, ViConstString channelName, ViAttr attributeId, ViInt32 value)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    if (status < 0)
        return status;
    if (attributeId != SPSU_ATTR_TRIGGER_SOURCE)
        return fail (session, IVI_ERROR_INVALID_ATTRIBUTE);
    if (session->rangeCheck && (value < 0 || value > 2))
        return fail (session, IVI_ERROR_INVALID_VALUE);
    session->instrument->triggerSource = value;
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_GetAttributeViBoolean (ViSession vi, ViConstString channelName, ViAttr attributeId, ViBoolean *value)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    if (status < 0)
        return status;
    if (attributeId == SPSU_ATTR_OUTPUT_ENABLED)
        *value = session->instrument->outputEnabled;
    else if (attributeId == SPSU_ATTR_RANGE_CHECK)
        *value = session->rangeCheck;
    else
        return fail (session, IVI_ERROR_INVALID_ATTRIBUTE);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_SetAttributeViBoolean (ViSession vi, ViConstString channelName, ViAttr attributeId, ViBoolean value)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    if (status < 0)
        return status;
    if (attributeId == SPSU_ATTR_OUTPUT_ENABLED)
        session->instrument->outputEnabled = value ? VI_TRUE : VI_FALSE;
    else if (attributeId == SPSU_ATTR_RANGE_CHECK)
        session->rangeCheck = value ? VI_TRUE : VI_FALSE;
    else
        return fail (session, IVI_ERROR_INVALID_ATTRIBUTE);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_GetAttributeViSession (ViSession vi, ViConstString channelName, ViAttr attributeId, ViSession *value)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    if (status < 0)
        return status;
    if (attributeId != SPSU_ATTR_IO_SESSION)
        return fail (session, IVI_ERROR_INVALID_ATTRIBUTE);
    *value = vi + 1000;     /* the simulated VISA session under the driver session */
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_SetAttributeViSession (ViSession vi, ViConstString channelName, ViAttr attributeId, ViSession value)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    if (status < 0)
        return status;
    return fail (session, attributeId == SPSU_ATTR_IO_SESSION ? IVI_ERROR_ATTR_NOT_WRITABLE : IVI_ERROR_INVALID_ATTRIBUTE);
}

ViStatus _VI_FUNC spsu_GetAttributeViString (ViSession vi, ViConstString channelName, ViAttr attributeId,
                                             ViInt32 bufferSize, ViChar value[])
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    const char *text;
    if (status < 0)
        return status;
    if (attributeId == SPSU_ATTR_DRIVER_SETUP)
        text = session->driverSetup;
    else if (attributeId == SPSU_ATTR_DISPLAY_TEXT)
        text = session->instrument->displayText;
    else
        return fail (session, IVI_ERROR_INVALID_ATTRIBUTE);
    if (bufferSize < 0)
        return fail (session, VI_ERROR_PARAMETER4);
    if (bufferSize > 0)
        snprintf (value, (size_t) bufferSize, "%s", text);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_SetAttributeViString (ViSession vi, ViConstString channelName, ViAttr attributeId, ViConstString value)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    if (status < 0)
        return status;
    if (attributeId == SPSU_ATTR_DRIVER_SETUP)
        return fail (session, IVI_ERROR_ATTR_NOT_WRITABLE);
    if (attributeId != SPSU_ATTR_DISPLAY_TEXT)
        return fail (session, IVI_ERROR_INVALID_ATTRIBUTE);
    if (value == NULL || strlen (value) >= sizeof session->instrument->displayText)
        return fail (session, IVI_ERROR_INVALID_VALUE);
    strcpy (session->instrument->displayText, value);
    return VI_SUCCESS;
}

ViStatus _VI_FUNC spsu_Measure (ViSession vi, ViConstString channelName, ViInt32 measurementType,
                                ViReal64 *measurement)
{
    Session *session;
    ViStatus status = check (vi, channelName, &session);
    Instrument *instr;
    ViReal64 voltage, current;
    if (status < 0)
        return status;
    if (measurementType != SPSU_VAL_MEASURE_VOLTAGE && measurementType != SPSU_VAL_MEASURE_CURRENT)
        return fail (session, VI_ERROR_PARAMETER3);
    instr = session->instrument;
    voltage = instr->outputEnabled ? instr->voltage : 0.0;
    current = voltage / instr->load;
    if (current > instr->currentLimit) {      /* constant current: the limit sets the voltage */
        current = instr->currentLimit;
        voltage = current * instr->load;
    }
    *measurement = measurementType == SPSU_VAL_MEASURE_VOLTAGE ? voltage : current;
    return VI_SUCCESS;
}
