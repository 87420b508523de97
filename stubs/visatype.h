/*
 * Stand-in for the VISA type definitions (visatype.h) that instrument driver headers include.
 * It declares only what the stand-in drivers in stubs/ use, with 32-bit sessions, statuses and
 * attributes as on Windows, so the .NET wrappers' int parameters match on 64-bit Linux too.
 */
#ifndef STANDIN_VISATYPE_H
#define STANDIN_VISATYPE_H

#define _VI_FUNC
#define _VI_FAR

typedef int             ViInt32;
typedef unsigned int    ViUInt32;
typedef short           ViInt16;
typedef unsigned short  ViUInt16;
typedef float           ViReal32;
typedef double          ViReal64;
typedef char            ViChar;
typedef unsigned short  ViBoolean;
typedef ViInt32         ViStatus;
typedef ViUInt32        ViSession;
typedef ViUInt32        ViAttr;
typedef char *          ViString;
typedef const char *    ViConstString;
typedef char *          ViRsrc;

#define VI_NULL                 0
#define VI_TRUE                 1
#define VI_FALSE                0
#define VI_SUCCESS              0

#define _VI_ERROR               (-2147483647L-1)
#define VI_ERROR_INV_OBJECT     (_VI_ERROR+0x3FFF000EL)
#define VI_ERROR_RSRC_NFOUND    (_VI_ERROR+0x3FFF0011L)
#define VI_ERROR_PARAMETER1     (_VI_ERROR+0x3FFC0001L)
#define VI_ERROR_PARAMETER2     (_VI_ERROR+0x3FFC0002L)
#define VI_ERROR_PARAMETER3     (_VI_ERROR+0x3FFC0003L)
#define VI_ERROR_PARAMETER4     (_VI_ERROR+0x3FFC0004L)
#define VI_ERROR_PARAMETER5     (_VI_ERROR+0x3FFC0005L)
#define VI_WARN_UNKNOWN_STATUS  (0x3FFF0085L)

#endif
