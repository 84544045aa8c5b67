-- Stand-in for Oracle's managed client (Oracle.ManagedDataAccess), which runs on Npgsql/PostgreSQL:
-- the Oracle names that the parts' SQL text uses, for PostgreSQL. Idempotent; loaded with psql
-- before the schema. The stand-in puts pg_catalog last in the connection's search_path, so
-- public.to_date here comes before PostgreSQL's own.

-- USER_TABLES under its short name: the tables of the current schema, names upper-case.
CREATE OR REPLACE VIEW tabs AS
SELECT upper(table_name)::varchar AS table_name
FROM information_schema.tables
WHERE table_schema = current_schema() AND table_type = 'BASE TABLE';

-- Columns of the current schema's tables and views, names upper-case.
CREATE OR REPLACE VIEW all_tab_columns AS
SELECT upper(table_schema)::varchar AS owner,
       upper(table_name)::varchar   AS table_name,
       upper(column_name)::varchar  AS column_name,
       upper(data_type)::varchar    AS data_type,
       ordinal_position::int        AS column_id
FROM information_schema.columns
WHERE table_schema = current_schema();

-- NVL(a, b): b when a is NULL (anycompatible, so nvl(numeric_column, 0) resolves).
CREATE OR REPLACE FUNCTION nvl(anycompatible, anycompatible) RETURNS anycompatible
LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';

-- TO_DATE(text, format) with Oracle formats ('DD-MON-YY', 'DD-MM-YYYY', 'DD/MM/YYYY HH24:MI:SS', …).
-- Returns a timestamp, as Oracle's DATE carries a time. A value in ISO form (how the stand-in
-- sends a .NET DateTime) is taken as is; Oracle would have turned the date into text and back,
-- so the time is dropped unless the format has one. NULL and '' give NULL.
CREATE OR REPLACE FUNCTION public.to_date(value text, format text) RETURNS timestamp
LANGUAGE sql STABLE AS $$
    SELECT CASE
        WHEN nullif(value, '') IS NULL THEN NULL
        WHEN value ~ '^\d{4}-\d{2}-\d{2}' THEN
            CASE WHEN format ~* 'HH' THEN value::timestamp ELSE value::timestamp::date::timestamp END
        ELSE pg_catalog.to_timestamp(value, format)::timestamp
    END
$$;
