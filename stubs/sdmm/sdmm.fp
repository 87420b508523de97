; Stand-in function panel file of the VXIplug&play driver "sdmm", a simulated digital multimeter,
; in the plain-text layout that VppFpParser documents.
root "Stand-in Digital Multimeter"
help
Driver for the simulated digital multimeter of the stand-in driver sdmm.
Each resource name of the form <interface><n>::...::INSTR is one simulated
instrument, whose configuration and input signal outlive its sessions.
.
class "Configuration"
function "Configure Measurement" sdmm_configure
function "Configure Range" sdmm_configure_range
class "Measurement"
function "Read" sdmm_read
function "Fetch Waveform" sdmm_fetch_waveform
function "Read Display" sdmm_read_display
class "Simulation"
function "Simulate Input" sdmm_simulate_input
class "Utility"
function "Reset" sdmm_reset
function "Self-Test" sdmm_self_test
function "Error Query" sdmm_error_query
function "Error Message" sdmm_error_message
function "Revision Query" sdmm_revision_query

panel sdmm_init
help
Opens a session to the instrument at the resource name.
.
control 1 input "Resource Name"
help
The instrument's VISA resource name, e.g. GPIB0::22::INSTR.
.
control 2 binary "ID Query"
item "Do Not Query" VI_FALSE
item "Query" VI_TRUE
help
Whether to verify the instrument's identity.
.
control 3 binary "Reset Device"
item "Do Not Reset" VI_FALSE
item "Reset" VI_TRUE
help
Whether to reset the instrument to its default configuration.
.
control 4 output "Instrument Handle"
help
The session handle the other functions take.
.
control 0 return "Status"

panel sdmm_close
help
Closes the session.
.
control 1 input "Instrument Handle"

panel sdmm_reset
help
Sets the instrument to its default configuration: DC volts, 5 digits, 10 V range.
.
control 1 input "Instrument Handle"

panel sdmm_self_test
help
Tests the instrument; a result other than 0 is a failure.
.
control 1 input "Instrument Handle"
control 2 output "Self-Test Result"
help
0 when the test passed.
.
control 3 output "Self-Test Message"

panel sdmm_error_query
help
Reads the instrument's last error and clears it.
.
control 1 input "Instrument Handle"
control 2 output "Error Code"
control 3 output "Error Message"

panel sdmm_error_message
help
Gives the text of a status code; the session may be VI_NULL.
.
control 1 input "Instrument Handle"
control 2 numeric "Status Code"
control 3 output "Message"

panel sdmm_revision_query
help
Gives the driver's and the instrument's revisions.
.
control 1 input "Instrument Handle"
control 2 output "Driver Revision"
control 3 output "Instrument Revision"

panel sdmm_configure
help
Selects what the instrument measures and how many digits it resolves.
.
control 1 input "Instrument Handle"
control 2 ring "Measurement Function"
item "DC Volts" SDMM_FUNC_DCV
item "AC Volts" SDMM_FUNC_ACV
item "DC Current" SDMM_FUNC_DCI
help
The quantity to measure. DC current is measured through a 1 kOhm shunt.
.
control 3 ring "Resolution"
item "4 1/2 Digits" 4
item "5 1/2 Digits" 5
item "6 1/2 Digits" 6
help
The number of digits a reading has.
.

panel sdmm_configure_range
help
Selects the measurement range. An input above 120 % of the range overloads.
.
control 1 input "Instrument Handle"
control 2 ring "Range"
item "100 mV" SDMM_RANGE_100MV
item "1 V" SDMM_RANGE_1V
item "10 V" SDMM_RANGE_10V
item "100 V" SDMM_RANGE_100V
help
The largest input the instrument resolves.
.

panel sdmm_read
help
Takes one reading. An overload gives 9.9E+37 and the warning SDMM_WARN_OVERLOAD.
.
control 1 input "Instrument Handle"
control 2 output "Reading"
help
The reading in volts or amperes.
.

panel sdmm_fetch_waveform
help
Takes count readings, 16 to a period of the input's AC part.
.
control 1 input "Instrument Handle"
control 2 numeric "Count"
help
How many readings to take, 1 to 1024.
.
control 3 output "Waveform"
help
An array of at least count elements that receives the readings.
.
control 4 output "Actual Count"

panel sdmm_read_display
help
Gives the text the instrument's display shows for a reading.
.
control 1 input "Instrument Handle"
control 2 output "Display"

panel sdmm_simulate_input
help
Sets the signal at the input of the simulated instrument at a resource name.
.
control 1 input "Resource Name"
control 2 numeric "DC Volts"
control 3 numeric "AC Volts"
help
The RMS value of the AC part; not negative.
.
