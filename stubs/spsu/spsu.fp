; Stand-in function panel file of the IVI-C driver "spsu", a simulated DC power supply,
; in the plain-text layout that VppFpParser documents.
root "Stand-in DC Power Supply"
help
Driver for the simulated single-output DC power supply of the stand-in
driver spsu. Its one channel is named Output1.
.
class "Configuration"
function "Set Real Attribute" spsu_SetAttributeViReal64
function "Get Real Attribute" spsu_GetAttributeViReal64
function "Set Boolean Attribute" spsu_SetAttributeViBoolean
function "Get Boolean Attribute" spsu_GetAttributeViBoolean
class "Measurement"
function "Measure" spsu_Measure
class "Utility"
function "Reset" spsu_reset
function "Self Test" spsu_self_test
function "Error Query" spsu_error_query
function "Revision Query" spsu_revision_query

panel spsu_init
help
Opens a session to the power supply at the resource name.
.
control 1 input "Resource Name"
help
The instrument's VISA resource name, e.g. GPIB0::5::INSTR.
.
control 2 binary "ID Query"
control 3 binary "Reset"
control 4 output "Instrument Handle"

panel spsu_InitWithOptions
help
Opens a session, applying the option string first.
.
control 1 input "Resource Name"
control 2 binary "ID Query"
control 3 binary "Reset"
control 4 input "Option String"
help
Settings of the form Name=Value, separated by commas: RangeCheck,
QueryInstrStatus, Cache, Simulate, RecordCoercions, InterchangeCheck,
and last DriverSetup, which takes the rest of the string.
.
control 5 output "Instrument Handle"

panel spsu_close
help
Closes the session.
.
control 1 input "Instrument Handle"

panel spsu_reset
help
Sets the supply to 0 V, 1 A, output off.
.
control 1 input "Instrument Handle"

panel spsu_ResetWithDefaults
help
Resets the supply and turns range checking on.
.
control 1 input "Instrument Handle"

panel spsu_Disable
help
Turns the output off.
.
control 1 input "Instrument Handle"

panel spsu_self_test
help
Tests the supply; it refuses while its output is on.
.
control 1 input "Instrument Handle"
control 2 output "Self Test Result"
help
0 when the test passed.
.
control 3 output "Self Test Message"

panel spsu_revision_query
help
Gives the driver's and the instrument's revisions.
.
control 1 input "Instrument Handle"
control 2 output "Driver Revision"
control 3 output "Instrument Revision"

panel spsu_error_query
help
Reads the session's last error and clears it.
.
control 1 input "Instrument Handle"
control 2 output "Error Code"
control 3 output "Error Message"

panel spsu_error_message
help
Gives the text of a status code; the session may be VI_NULL.
.
control 1 input "Instrument Handle"
control 2 numeric "Error Code"
control 3 output "Error Message"

panel spsu_GetError
help
Gives the session's error and its description.
.
control 1 input "Instrument Handle"
control 2 output "Code"
control 3 numeric "Buffer Size"
control 4 output "Description"

panel spsu_ClearError
help
Clears the session's error.
.
control 1 input "Instrument Handle"

panel spsu_InvalidateAllAttributes
help
Invalidates the cached attribute values.
.
control 1 input "Instrument Handle"

panel spsu_LockSession
help
Locks the session.
.
control 1 input "Instrument Handle"
control 2 output "Caller Has Lock"

panel spsu_UnlockSession
help
Unlocks the session.
.
control 1 input "Instrument Handle"
control 2 output "Caller Has Lock"

panel spsu_GetAttributeViInt32
help
Reads a ViInt32 attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
help
"" or Output1.
.
control 3 numeric "Attribute ID"
control 4 output "Attribute Value"

panel spsu_GetAttributeViReal64
help
Reads a ViReal64 attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
help
"" or Output1.
.
control 3 numeric "Attribute ID"
control 4 output "Attribute Value"

panel spsu_GetAttributeViBoolean
help
Reads a ViBoolean attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
help
"" or Output1.
.
control 3 numeric "Attribute ID"
control 4 output "Attribute Value"

panel spsu_GetAttributeViSession
help
Reads a ViSession attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
help
"" or Output1.
.
control 3 numeric "Attribute ID"
control 4 output "Attribute Value"

panel spsu_GetAttributeViString
help
Reads a ViString attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
help
"" or Output1.
.
control 3 numeric "Attribute ID"
control 4 numeric "Buffer Size"
control 5 output "Attribute Value"

panel spsu_SetAttributeViInt32
help
Writes a ViInt32 attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
control 3 numeric "Attribute ID"
control 4 input "Attribute Value"

panel spsu_SetAttributeViReal64
help
Writes a ViReal64 attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
control 3 numeric "Attribute ID"
control 4 input "Attribute Value"

panel spsu_SetAttributeViBoolean
help
Writes a ViBoolean attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
control 3 numeric "Attribute ID"
control 4 input "Attribute Value"

panel spsu_SetAttributeViSession
help
Writes a ViSession attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
control 3 numeric "Attribute ID"
control 4 input "Attribute Value"

panel spsu_SetAttributeViString
help
Writes a ViString attribute.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
control 3 numeric "Attribute ID"
control 4 input "Attribute Value"

panel spsu_Measure
help
Measures the output voltage or current. With the output on, the supply
drives the simulated load at the voltage level, or at the current limit
when the load would draw more.
.
control 1 input "Instrument Handle"
control 2 input "Channel Name"
control 3 ring "Measurement Type"
item "Voltage" SPSU_VAL_MEASURE_VOLTAGE
item "Current" SPSU_VAL_MEASURE_CURRENT
help
What to measure.
.
control 4 output "Measurement"
help
Volts or amperes.
.
