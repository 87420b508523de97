# make          builds the stand-in drivers of stubs/, both assemblies, the example and the tests
# make test     builds all that and runs the tests
# make example  generates the wrapper of the stand-in VXIplug&play driver with the example and
#               runs examples/UseWrapper.cs against it

CC = gcc
CFLAGS = -shared -fPIC -O2 -Wall
STUBS = stubs/bin/sdmm_32.dll stubs/bin/spsu_32.dll
LIB = src/bin/Debug/net48
EXAMPLE = examples/GenerateWrapper/bin/Debug/net48/GenerateWrapper.exe

all: $(STUBS)
	dotnet build tests/Agilent.TMFramework.InstrumentDriverInterop.Tests.csproj
	dotnet build examples/GenerateWrapper/GenerateWrapper.csproj

stubs/bin/%_32.dll: stubs/visatype.h stubs/sdmm/sdmm.c stubs/sdmm/sdmm.h stubs/spsu/spsu.c stubs/spsu/spsu.h
	mkdir -p stubs/bin
	$(CC) $(CFLAGS) -o $@ stubs/$*/$*.c -lm

test: all
	dotnet test tests/Agilent.TMFramework.InstrumentDriverInterop.Tests.csproj --no-build

example: all
	mono $(EXAMPLE) vxipnp sdmm stubs/sdmm/sdmm.h stubs/sdmm/sdmm.fp stubs/bin/sdmm_32.dll out/sdmm
	cp $(LIB)/Agilent.TMFramework.InstrumentDriverInterop.dll $(LIB)/Agilent.TMFramework.InstrumentIO.dll out/sdmm/
	mcs -out:out/sdmm/UseWrapper.exe -r:out/sdmm/sdmmWrapper.dll \
		-r:out/sdmm/Agilent.TMFramework.InstrumentDriverInterop.dll examples/UseWrapper.cs
	LD_LIBRARY_PATH=$(CURDIR)/stubs/bin mono out/sdmm/UseWrapper.exe

.PHONY: all test example
